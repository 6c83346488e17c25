/*
 * A serializable holder for one extra score's name, which the constructor sets and anyone can
 * change later.
 */
using System;

namespace Core.BL
{
	[Serializable]
	public class ExtraScore
	{
		public string Name { get; set; }

		public ExtraScore(string name)
		{
			Name = name;
		}
	}
}
