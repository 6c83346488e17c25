/*
 * Turns a server reply that has already arrived into a dictionary of sport types, each holding
 * championships and their events. GetSportsAsync awaits the private parser and wraps the result
 * together with the reply's error. The parser runs as a background task and walks the nested
 * dictionaries sport → championship → event. A bad sport, championship or event is reported
 * through CallError and skipped, so the rest of the reply is still used. Each level is sorted once
 * all of its children are in.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

using Core.BL;
using Core.DL;

using GetSportsCompletedEventArgs = Core.BL.Managers.BetsManager.GetSportsCompletedEventArgs;

namespace Core.DAL
{
	/// <summary>
	/// Управление ставками
	/// </summary>
	public partial class BetsManager
	{
		/// <summary>
		/// Получение списка видов спорта, в которые можно сделать ставку, включая чемпионаты и события
		/// </summary>
		public async Task<GetSportsCompletedEventArgs> GetSportsAsync(ApiCallCompletedEventArgs args)
		{
			// When the reply has an error the parser does no work and returns null, so callers get
			// null sports together with that error.
			var bets = await GetSportTypesAsync(args);

			return new GetSportsCompletedEventArgs(bets, args.Error);
		}

		/// <summary>
		/// Разбор ответа сервера в список видов спорта с чемпионатами и событиями
		/// </summary>
		private async Task<Dictionary<long, SportType>> GetSportTypesAsync(ApiCallCompletedEventArgs args)
		{
			// This local is filled inside the task lambda and read after the await, so it stays
			// null when args.Error is set or the whole parse fails.
			Dictionary<long, SportType> sports = null;

			if (args.Error == null)
			{
				await Task.Factory.StartNew(() =>
				{
					try
					{
						// The dictionary is created before the optional top-level attribute is
						// checked, so a reply without that attribute gives an empty dictionary,
						// not null.
						sports = new Dictionary<long, SportType>();
						var culture = CultureInfo.InvariantCulture;
						string dateFormat = global::e.a(36786);

						if (BaseParser.HasOptionalAttribute(args.Reply, global::e.a(36651), typeof(Dictionary<string, object>), global::e.a(36693)))
						{
							// Each sport is parsed in its own try, so one malformed entry is only
							// reported and skipped.
							foreach (var sportItem in args.Reply[global::e.a(36651)] as Dictionary<string, object>)
							{
								try
								{
									BaseParser.CheckAttribute(sportItem.Value, global::e.a(36615), typeof(long), global::e.a(36644));
									var sportData = sportItem.Value as Dictionary<string, object>;

									long sportId = (long)sportData[global::e.a(36615)];
									// This path string only labels later error messages; the
									// championship and event paths are built by appending to it.
									string sportPath = string.Format(global::e.a(36834), sportId);

									BaseParser.CheckAttribute(sportItem.Value, global::e.a(36637), typeof(string), sportPath);
									var sport = new SportType(sportId, Convert.ToString(sportData[global::e.a(36637)]));

									if (BaseParser.HasOptionalAttribute(sportItem.Value, global::e.a(33978), typeof(long), sportPath))
									{
										sport.Order = (long)sportData[global::e.a(33978)];
									}

									// The sport is added before its championships are checked, so
									// a later failure in that attribute still leaves the sport in
									// the result. A duplicate id makes Add throw, and the later
									// sport is then dropped.
									sports.Add(sport.Id, sport);

									BaseParser.CheckAttribute(sportItem.Value, global::e.a(36851), typeof(Dictionary<string, object>), sportPath);

									foreach (var championshipItem in sportData[global::e.a(36851)] as Dictionary<string, object>)
									{
										try
										{
											string championshipPath = string.Concat(sportPath, string.Format(global::e.a(36741), championshipItem.Key));

											// The type is checked by hand here so that a
											// non-dictionary entry fails with a message naming its
											// key and actual type.
											if (!(championshipItem.Value is Dictionary<string, object>))
											{
												throw new Exception(string.Format(global::e.a(36759), championshipItem.Key, championshipItem.Value.GetType()));
											}

											var championshipData = championshipItem.Value as Dictionary<string, object>;

											BaseParser.CheckAttribute(championshipItem.Value, global::e.a(36828), typeof(long), championshipPath);
											long championshipId = (long)championshipData[global::e.a(36828)];

											BaseParser.CheckAttribute(championshipItem.Value, global::e.a(36818), typeof(string), championshipPath);
											var championship = new Championship(championshipId, Convert.ToString(championshipData[global::e.a(36818)]), sport);

											BaseParser.CheckAttribute(championshipItem.Value, global::e.a(36436), typeof(Dictionary<string, object>), championshipPath);

											// Events are parsed one at a time, and any exception
											// only drops that event.
											foreach (var eventItem in championshipData[global::e.a(36436)] as Dictionary<string, object>)
											{
												try
												{
													string eventPath = string.Concat(championshipPath, string.Format(global::e.a(36395), eventItem.Key));
													var eventData = eventItem.Value as Dictionary<string, object>;

													BaseParser.CheckAttribute(eventItem.Value, global::e.a(36388), typeof(long), eventPath);
													long eventId = (long)eventData[global::e.a(36388)];

													// A missing name becomes an empty string, while a
													// missing value for the third constructor argument
													// is passed as null.
													string eventName = "";
													if (BaseParser.HasOptionalAttribute(eventItem.Value, global::e.a(33962), typeof(string), eventPath))
													{
														eventName = Convert.ToString(eventData[global::e.a(33962)]);
													}

													SportEvent sportEvent;
													if (BaseParser.HasOptionalAttribute(eventItem.Value, global::e.a(36410), typeof(string), eventPath))
													{
														sportEvent = new SportEvent(eventId, eventName, Convert.ToString(eventData[global::e.a(36410)]), championship);
													}
													else
													{
														sportEvent = new SportEvent(eventId, eventName, null, championship);
													}

													if (BaseParser.HasOptionalAttribute(eventItem.Value, global::e.a(36402), typeof(string), eventPath))
													{
														sportEvent.StatLink = Convert.ToString(eventData[global::e.a(36402)]);
													}

													if (BaseParser.HasOptionalAttribute(eventItem.Value, global::e.a(36364), typeof(long), eventPath))
													{
														// Only exactly 1 sets this flag; 2, for example,
														// leaves it false.
														sportEvent.IsExistsInOfflineEvents = (long)eventData[global::e.a(36364)] == 1L;
													}

													if (BaseParser.HasOptionalAttribute(eventItem.Value, global::e.a(33954), typeof(long), eventPath))
													{
														sportEvent.BeginTimeUnixtimestamp = (long)eventData[global::e.a(33954)];
													}

													BaseParser.CheckAttribute(eventItem.Value, global::e.a(36377), typeof(string), eventPath);
													try
													{
														// The text must match dateFormat exactly under the
														// invariant culture. On a mismatch the exception is
														// rethrown with the event path, so the event is
														// dropped.
														sportEvent.BeginTime = DateTime.ParseExact(Convert.ToString(eventData[global::e.a(36377)]), dateFormat, culture);
													}
													catch (Exception ex)
													{
														throw new Exception(string.Format(global::e.a(36373), eventPath, ex.Message));
													}

													if (BaseParser.HasOptionalAttribute(eventItem.Value, global::e.a(36582), typeof(long), eventPath))
													{
														// Unlike the flag set from the value 1 above, any
														// non-zero value, such as 2, marks the event as
														// online.
														sportEvent.IsOnline = (long)eventData[global::e.a(36582)] != 0L;
													}

													if (BaseParser.HasOptionalAttribute(eventItem.Value, global::e.a(36592), typeof(string), eventPath))
													{
														string score = Convert.ToString(eventData[global::e.a(36592)]);
														// Whitespace-only scores, comments and TV channels
														// are ignored. The additional and intermediate
														// scores below are checked only for empty, so " " is
														// still stored for them.
														if (!string.IsNullOrWhiteSpace(score))
														{
															sportEvent.Score = score;
														}
													}

													if (BaseParser.HasOptionalAttribute(eventItem.Value, global::e.a(36598), typeof(string), eventPath))
													{
														string additionalScore = Convert.ToString(eventData[global::e.a(36598)]);
														if (!string.IsNullOrEmpty(additionalScore))
														{
															sportEvent.AdditionalScore = additionalScore;
														}
													}

													if (BaseParser.HasOptionalAttribute(eventItem.Value, global::e.a(36544), typeof(string), eventPath))
													{
														string intermediateScores = Convert.ToString(eventData[global::e.a(36544)]);
														if (!string.IsNullOrEmpty(intermediateScores))
														{
															sportEvent.IntermediateScores = intermediateScores;
														}
													}

													if (BaseParser.HasOptionalAttribute(eventItem.Value, global::e.a(36571), typeof(string), eventPath))
													{
														string comment = Convert.ToString(eventData[global::e.a(36571)]);
														if (!string.IsNullOrWhiteSpace(comment))
														{
															sportEvent.Comment = comment;
														}
													}

													if (BaseParser.HasOptionalAttribute(eventItem.Value, global::e.a(36564), typeof(string), eventPath))
													{
														string tvChannel = Convert.ToString(eventData[global::e.a(36564)]);
														if (!string.IsNullOrWhiteSpace(tvChannel))
														{
															sportEvent.TvChannel = tvChannel;
														}
													}

													if (BaseParser.HasOptionalAttribute(eventItem.Value, global::e.a(36522), typeof(long), eventPath))
													{
														long extrasCount = (long)eventData[global::e.a(36522)];
														sportEvent.ExtrasCount = extrasCount;
													}

													// This is the same attribute key read for the
													// sport's Order.
													if (BaseParser.HasOptionalAttribute(eventItem.Value, global::e.a(33978), typeof(long), eventPath))
													{
														sportEvent.Order = (long)eventData[global::e.a(33978)];
													}

													// Unlike most fields this attribute is required.
													// Without it the event is reported and dropped.
													BaseParser.CheckAttribute(eventItem.Value, global::e.a(36518), typeof(long), eventPath);
													try
													{
														// Unboxing needs the stored object to be a long,
														// which the check above tests by type. The value is
														// then narrowed to int before the enum cast.
														sportEvent.BettingStatus = (SportEvent.EventBettingStatus)(int)(long)eventData[global::e.a(36518)];
													}
													catch (Exception)
													{
														throw new Exception(string.Format(global::e.a(36528), eventPath));
													}

													if (BaseParser.HasOptionalAttribute(eventItem.Value, global::e.a(36502), typeof(long), eventPath))
													{
														// Like the offline flag, only exactly 1 counts as
														// true.
														sportEvent.IsOdinarsOnly = (long)eventData[global::e.a(36502)] == 1L;
													}
												}
												catch (Exception ex)
												{
													// Errors are reported with the request URL, and the
													// loop goes on to the next event.
													CallError.ProcessNotification(args.Url, ex.Message);
												}
											}

											// Sorting waits until every event of the championship
											// has been parsed.
											championship.SortEvents();
										}
										catch (Exception ex)
										{
											CallError.ProcessNotification(args.Url, ex.Message);
										}
									}

									sport.SortChampionships();
								}
								catch (Exception ex)
								{
									CallError.ProcessNotification(args.Url, ex.Message);
								}
							}

							// The sorted result replaces the working dictionary. This step runs
							// only when the top-level attribute was present.
							sports = SportType.SortSports(sports);
						}
					}
					catch (Exception ex)
					{
						// Any exception that reaches this point, outside the per-item handlers, is
						// logged, and the whole result becomes null instead of a partial
						// dictionary.
						Logging.Error(ex.Message);
						sports = null;
					}
				});
			}

			return sports;
		}
	}
}
