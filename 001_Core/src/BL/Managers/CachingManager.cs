/*
 * A static cache backed by one local SQLite file, which the static constructor opens once in WAL
 * mode. Scores are stored as GetScoresCompletedEventArgsCover rows keyed by date and language.
 * Other data is stored as SectionCover<T> rows keyed by section name and timestamp. Each read or
 * write method returns a default or does nothing when EnableCaching is false or the connection is
 * null. Queries run on background tasks that share the single connection, and most methods create
 * their table before touching it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Core.DAL;
using Core.DL;
using SQLite;

namespace Core.BL.Managers
{
	public static class CachingManager
	{
		private const string DbFileName = "betbc.db3";
		private static SQLiteConnection _conn;

		/// <summary>
		/// Cleared when opening the database fails; while it is false, every cache method below
		/// returns immediately.
		/// </summary>
		public static bool EnableCaching = true;

		static CachingManager()
		{
			InitializeCachingDataBase();
		}

		private static void InitializeCachingDataBase()
		{
			try
			{
				var docLibraryPath = Path.Combine (Environment.GetFolderPath(Environment.SpecialFolder.Personal), DbFileName); 

				_conn = new SQLiteConnection(docLibraryPath, false); 

				_conn.ExecuteScalar<string>("PRAGMA journal_mode = WAL;");
			}
			catch (Exception ex)
			{
				Console.WriteLine (ex.Message);

				// A failure here turns caching off instead of escaping from the static
				// constructor.
				EnableCaching = false;
			}
		}

		public static void ReInitializeDb()
		{
			var dbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), DbFileName);

			try
			{
				// The connection is closed first so the file can be deleted. Any failure is
				// swallowed, and a failed reopen clears EnableCaching inside
				// InitializeCachingDataBase.
				_conn.Close();

				if (File.Exists(dbPath))
					File.Delete(dbPath);

				InitializeCachingDataBase();
			}

			catch (Exception ex)
			{

			}
		}

		/// <summary>
		/// Reads the row for Date and, when a day shift is set and Date is before today, also the
		/// row for Date plus that shift, then merges both through
		/// ScoresManager.GetMergedScoresTask. For example, with shift -1 and Date yesterday, the
		/// row for two days ago is read too.
		/// </summary>
		public static async Task<ScoresManager.GetScoresCompletedEventArgs> GetScoresByDate(DateTime Date, string LangIso3)
		{
			if (!EnableCaching || _conn == null)
				return null;

			_conn.CreateTable<GetScoresCompletedEventArgsCover>(CreateFlags.ImplicitPK | CreateFlags.ImplicitIndex | CreateFlags.AutoIncPK);

			var allTasks = new List<Task<GetScoresCompletedEventArgsCover>> ();

			var reqDateTask = new Task<GetScoresCompletedEventArgsCover>(
				() =>  _conn.Table<GetScoresCompletedEventArgsCover>().Where(_ => _.Date == Date && _.LangIso3 == LangIso3).FirstOrDefault());

			allTasks.Add(reqDateTask);

			reqDateTask.Start();

			if (TimeZoneManager.CurrentDayShift != 0 && Date.Date < DateTime.Now.Date)
			{
				var shiftedDateTask = new Task<GetScoresCompletedEventArgsCover>(
					() =>
					{
						var shiftedDate = Date.AddDays(TimeZoneManager.CurrentDayShift);

						try
						{
							return _conn.Table<GetScoresCompletedEventArgsCover>().Where(_ => _.Date == shiftedDate && _.LangIso3 == LangIso3).FirstOrDefault();
						}
						catch (Exception ex)
						{
							Console.WriteLine (ex.Message);
						}

						return null;
					});

				allTasks.Add(shiftedDateTask);

				shiftedDateTask.Start();
			}

			// Waiting on the lookups inside a started task keeps the blocking WaitAll off the
			// caller's thread.
			await Task.Factory.StartNew(()=>
				{
					Task.WaitAll(allTasks.ToArray());
				});

			var reqDateCover = reqDateTask.Result;
			// A second task exists only when the shifted lookup was added above.
			var shiftedDateCover = allTasks.Count > 1 ? allTasks[1].Result : null;

			var scoresReqDate = reqDateCover != null ? await reqDateCover.GetCover<ScoresManager.GetScoresCompletedEventArgs>(): null;
			var scoresShiftedDate = shiftedDateCover != null ? await shiftedDateCover.GetCover<ScoresManager.GetScoresCompletedEventArgs>(): null;

			ScoresManager.GetScoresCompletedEventArgs scoresResult = null;

			scoresResult = await ScoresManager.GetMergedScoresTask(
				scoresReqDate, scoresShiftedDate, Date);

			// ScoresModifyDate1 comes from the requested day and ScoresModifyDate2 from the
			// shifted day's own ScoresModifyDate1. When only one row exists, only its slot is set.
			if (scoresReqDate != null && scoresShiftedDate != null)
			{
				scoresResult.ScoresModifyDate1 = scoresReqDate.ScoresModifyDate1;
				scoresResult.ScoresModifyDate2 = scoresShiftedDate.ScoresModifyDate1;
			}
			else
			{
				if (scoresReqDate != null)
					scoresResult.ScoresModifyDate1 = scoresReqDate.ScoresModifyDate1;
				else
				{
					if (scoresShiftedDate != null)
						scoresResult.ScoresModifyDate2 = scoresShiftedDate.ScoresModifyDate1;
				}
			}

			return scoresResult;
		}

		public static async Task<GetScoresCompletedEventArgsCover> GetScoresCoverByDate(DateTime Date, string LangIso3)
		{
			if (!EnableCaching || _conn == null)
				return null;

			_conn.CreateTable<GetScoresCompletedEventArgsCover>(CreateFlags.ImplicitPK | CreateFlags.ImplicitIndex | CreateFlags.AutoIncPK);

			var reqDateTask = new Task<GetScoresCompletedEventArgsCover>(
				() =>  _conn.Table<GetScoresCompletedEventArgsCover>().Where(_ => _.Date == Date && _.LangIso3 == LangIso3).FirstOrDefault());

			reqDateTask.Start();

			var result  = await reqDateTask;

			return result;
		}

		/// <summary>
		/// Any existing row for the same date and language is deleted before the insert, so at most
		/// one row per pair is left by this method.
		/// </summary>
		public static async Task CacheScoresToDataBase(ScoresManager.GetScoresCompletedEventArgs scores, DateTime? Date, string LangIso3)
		{

			if (!EnableCaching || _conn == null || !Date.HasValue || scores == null) return;

			var task = Task.Run (async ()=>
				{
					var newCover = new GetScoresCompletedEventArgsCover(scores, Date.Value, LangIso3);

					var existedCover = await GetScoresCoverByDate(Date.Value, LangIso3);

					if (existedCover != null)
						_conn.Delete(existedCover);

					_conn.Insert(newCover);
				});

			await task;
		}

		public static async Task PutData<T>(T Data, string Section, DateTime Timestamp)
		{
			if (!EnableCaching || _conn == null || Section == null || Data == null) return;

			var task = Task.Factory.StartNew(()=>
				{
					_conn.CreateTable<SectionCover<T>>(CreateFlags.ImplicitPK | CreateFlags.ImplicitIndex | CreateFlags.AutoIncPK);

					// Every row of the section is removed whatever its timestamp, so PutData
					// leaves a single row per section.
					foreach (var item in _conn.Table<SectionCover<T>>().Where(_ => _.Section == Section))
						_conn.Delete(item);

					_conn.Insert(new SectionCover<T>(Data, Section, Timestamp));
				});

			await task;
		}


		/// <summary>
		/// A row counts as fresh only if its Timestamp is at or after Expiration. For example, data
		/// put at 10:00 is returned for Expiration 09:30, but default(T) is returned for Expiration
		/// 10:30.
		/// </summary>
		public static async Task<T> GetData<T>(string Section, DateTime Expiration)
		{
			if (!EnableCaching || _conn == null) return default(T);

			var getDataTask = new Task<SectionCover<T>> (()=>
				{
					_conn.CreateTable<SectionCover<T>>(CreateFlags.ImplicitPK | CreateFlags.ImplicitIndex | CreateFlags.AutoIncPK);

					return _conn.Table<SectionCover<T>>().Where(_ => _.Section == Section && _.Timestamp >= Expiration).FirstOrDefault();
				});

			getDataTask.Start();

			var cover = await getDataTask;

			return cover != null ? await cover.GetCover<T>() : default(T);
		}

		/// <summary>
		/// An exact timestamp match is required, because PutPersistentData keeps one row per
		/// section and timestamp pair, so several rows can coexist in a section.
		/// </summary>
		public static async Task<T> GetPersistentData<T>(string Section, DateTime Timestamp)
		{
			if (!EnableCaching || _conn==null) return default(T);

			var getDataTask = new Task<SectionCover<T>> (()=>
				{
					_conn.CreateTable<SectionCover<T>>(CreateFlags.ImplicitPK | CreateFlags.ImplicitIndex | CreateFlags.AutoIncPK);

					return _conn.Table<SectionCover<T>>().Where(_ => _.Section == Section && _.Timestamp == Timestamp).FirstOrDefault();
				});

			getDataTask.Start();

			var cover = await getDataTask;

			return cover != null ? await cover.GetCover<T>() : default(T);
		}

		public static async Task PutPersistentData<T>(T Data, string Section, DateTime Timestamp)
		{
			if (!EnableCaching || _conn == null || Section == null || Data == null) return;

			var task = Task.Run (()=>
				{
					_conn.CreateTable<SectionCover<T>>(CreateFlags.ImplicitPK | CreateFlags.ImplicitIndex | CreateFlags.AutoIncPK);

					// A row with this section and timestamp is replaced when one already exists,
					// otherwise a new row is inserted.
					foreach (var item in _conn.Table<SectionCover<T>>().Where(_ => _.Section == Section && _.Timestamp == Timestamp).ToList())
						_conn.Delete(item);

					_conn.Insert(new SectionCover<T>(Data, Section, Timestamp));
				});

			await task;
		}

		/// <summary>
		/// Keeps the first MaxRecordsCount rows in the order the query returns them and deletes the
		/// rest. For example, 5 rows with a maximum of 3 lose the last 2. Unlike the other methods,
		/// this one does not create the table first.
		/// </summary>
		public static async Task LimitSectionSize<T>(string Section, int MaxRecordsCount)
		{
			if (!EnableCaching || _conn == null || Section == null) return;

			var task = Task.Factory.StartNew (()=>
				{
					foreach (var item in _conn.Table<SectionCover<T>>().Where(_ => _.Section == Section).Skip(MaxRecordsCount))
						_conn.Delete(item);
				});

			await task;
		}
	}
}
