#pragma warning disable 1591

namespace GUIAndroid
{
	public partial class Resource
	{
		public partial class String
		{
			
			/// <summary>
			/// Each value follows the Android resource ID layout: the top byte is the package, the
			/// next byte is the resource type, and the low 16 bits are the entry index. Traced for
			/// this field, 2131165360 is 0x7F0700B0, so the package is 0x7F, the type is 0x07 and
			/// the entry is 0xB0 (176). The strings here share the 0x7F07 prefix, which is why the
			/// values sit just above 2131165184 (0x7F070000).
			/// </summary>
			public const int Amount = 2131165360;
			
			/// <summary>
			/// Because these are const, every assembly that reads them at compile time gets the
			/// number copied in as a literal. If an ID here changes, code compiled against the old
			/// value keeps using the old number until it is rebuilt.
			/// </summary>
			public const int Autologin = 2131165455;
			
			/// <summary>
			/// Names are compared character by character, with uppercase letters ordering before
			/// lowercase ones. That is why Autologin comes before this field and DECLINED after it,
			/// and why each capitalised name from Amount to Type precedes the first lowercase name,
			/// abc_action_bar_home_description.
			/// </summary>
			public const int BetsChampionshipsTitle = 2131165344;
			
			public const int BetsEventValuesTitle = 2131165342;
			
			public const int BetsEventsListTitle = 2131165340;
			
			/// <summary>
			/// Within the Bets titles, list position says nothing about numeric order. This field
			/// is 2131165336, while BetsEventsListTitle, listed above it, is 2131165340. Never
			/// infer one ID from its neighbour in the list.
			/// </summary>
			public const int BetsSportTypesTitle = 2131165336;
			
			public const int BetsTitle = 2131165341;
			
			public const int CouponeNumber = 2131165350;
			
			/// <summary>
			/// DECLINED, PENDING and the lowercase pending further down are three separate
			/// constants with separate IDs: 2131165502, 2131165503 and 2131165507. C# identifiers
			/// are case sensitive, so PENDING and pending do not clash, and choosing the wrong one
			/// yields a different string resource rather than a compile error.
			/// </summary>
			public const int DECLINED = 2131165502;
			
			public const int DrawerClose = 2131165356;
			
			public const int DrawerOpen = 2131165355;
			
			/// <summary>
			/// The Empty...Received names draw on a block running from 2131165364 to 2131165371
			/// that they share with unrelated names. Inside that block, expand_all_btn_title is
			/// 2131165366, collapse_all_btn_title is 2131165367 and authorization_btn_title is
			/// 2131165368, between EmptyLiveScoreDataReceived and EmptyBetsSportTypesReceived.
			/// </summary>
			public const int EmptyBetsChampionshipsReceived = 2131165370;
			
			public const int EmptyBetsEventsReceived = 2131165371;
			
			public const int EmptyBetsSportTypesReceived = 2131165369;
			
			public const int EmptyLiveScoreDataReceived = 2131165365;
			
			public const int EmptyScoreDataReceived = 2131165364;
			
			public const int EventsNotFound = 2131165348;
			
			public const int HelpdeskTitle = 2131165572;
			
			public const int LiveBetsEventValuesTitle = 2131165343;
			
			public const int LiveBetsEventsListTitle = 2131165338;
			
			public const int LiveBetsSportTypesTitle = 2131165337;
			
			public const int LiveBetsTitle = 2131165339;
			
			/// <summary>
			/// LiveScoresTitle (2131165318) and ScoresTitle below (2131165319) are adjacent in
			/// value even though twenty-odd names separate them here.
			/// </summary>
			public const int LiveScoresTitle = 2131165318;
			
			public const int MinutesShort = 2131165345;
			
			public const int Next = 2131165335;
			
			public const int NoResultsMatchingFilter = 2131165475;
			
			public const int Notifications = 2131165332;
			
			public const int OperationNumber = 2131165349;
			
			public const int OperationType = 2131165352;
			
			public const int PENDING = 2131165503;
			
			public const int Prev = 2131165487;
			
			public const int Score = 2131165346;
			
			public const int ScoresTitle = 2131165319;
			
			public const int SetDateForScores = 2131165357;
			
			public const int Settings = 2131165347;
			
			public const int Show = 2131165452;
			
			public const int Show_notifications = 2131165333;
			
			public const int State = 2131165361;
			
			public const int Sum = 2131165359;
			
			public const int Time = 2131165351;
			
			public const int Type = 2131165362;
			
			/// <summary>
			/// From here on the names are lowercase or snake_case. The abc_ entries take
			/// consecutive values in listing order, from 2131165215 for this one up to 2131165233
			/// for abc_toolbar_collapse_description at the end of the run. That is entry indexes
			/// 0x1F to 0x31, 19 values for 19 names.
			/// </summary>
			public const int abc_action_bar_home_description = 2131165215;
			
			public const int abc_action_bar_home_description_format = 2131165216;
			
			public const int abc_action_bar_home_subtitle_description_format = 2131165217;
			
			public const int abc_action_bar_up_description = 2131165218;
			
			public const int abc_action_menu_overflow_description = 2131165219;
			
			public const int abc_action_mode_done = 2131165220;
			
			public const int abc_activity_chooser_view_see_all = 2131165221;
			
			public const int abc_activitychooserview_choose_application = 2131165222;
			
			public const int abc_capital_off = 2131165223;
			
			public const int abc_capital_on = 2131165224;
			
			public const int abc_search_hint = 2131165225;
			
			public const int abc_searchview_description_clear = 2131165226;
			
			public const int abc_searchview_description_query = 2131165227;
			
			public const int abc_searchview_description_search = 2131165228;
			
			public const int abc_searchview_description_submit = 2131165229;
			
			public const int abc_searchview_description_voice = 2131165230;
			
			public const int abc_shareactionprovider_share_with = 2131165231;
			
			public const int abc_shareactionprovider_share_with_application = 2131165232;
			
			public const int abc_toolbar_collapse_description = 2131165233;
			
			public const int accountInfo = 2131165402;
			
			public const int accountIsBlocked = 2131165445;
			
			public const int accountNr = 2131165451;
			
			public const int accountNumber = 2131165423;
			
			public const int all_events = 2131165619;
			
			public const int all_news = 2131165620;
			
			public const int alreadyLive = 2131165443;
			
			public const int apiCallProblem = 2131165490;
			
			public const int app_name = 2131165310;
			
			/// <summary>
			/// This value, 2131165235, follows straight on from the end of the abc_ run at
			/// 2131165233, with status_bar_notification_info_overflow at 2131165234 between them.
			/// Numerically neighbouring IDs can therefore sit hundreds of lines apart here, so look
			/// up a value by searching for it rather than by position.
			/// </summary>
			public const int appbar_scrolling_view_behavior = 2131165235;
			
			public const int applicationError = 2131165492;
			
			public const int applicationExit = 2131165481;
			
			public const int applicationLanguage = 2131165616;
			
			public const int applicationMajorUpdateIsRequired = 2131165493;
			
			public const int applicationUpdateIsAvailable = 2131165429;
			
			public const int auth_google_play_services_client_facebook_display_name = 2131165185;
			
			/// <summary>
			/// This entry and the one above hold the lowest shown values, 2131165184 and
			/// 2131165185, which are entry indexes 0 and 1 under the 0x7F07 prefix. The highest
			/// shown is show_events_period_summary at 2131165627, which is entry 443 (0x1BB).
			/// </summary>
			public const int auth_google_play_services_client_google_display_name = 2131165184;
			
			public const int authorizationError = 2131165438;
			
			public const int authorizationFromThisAppIsProhibited = 2131165497;
			
			public const int authorizationNeeded = 2131165462;
			
			public const int authorization_btn_title = 2131165368;
			
			public const int authorizing = 2131165439;
			
			public const int available = 2131165404;
			
			public const int basket_btn_title = 2131165323;
			
			public const int bet = 2131165395;
			
			public const int betActionsIsUnavailable = 2131165389;
			
			public const int betIsNotAllowedDueToPassportInfo = 2131165388;
			
			public const int betIsRemoved = 2131165501;
			
			public const int betMark = 2131165566;
			
			public const int betNumber = 2131165379;
			
			public const int betSum = 2131165454;
			
			public const int betSumAndBetsCount = 2131165567;
			
			public const int betType = 2131165476;
			
			public const int beltetraSeversAreUnavailable = 2131165528;
			
			public const int bets = 2131165552;
			
			public const int betsAccepted = 2131165546;
			
			public const int betsCnt = 2131165562;
			
			public const int betsCountLessThan14 = 2131165558;
			
			public const int bets_btn_title = 2131165314;
			
			public const int bettingIsFinished = 2131165435;
			
			public const int bettingIsSuspended = 2131165431;
			
			public const int bettingIsWaitingForEventPause = 2131165436;
			
			public const int bonus = 2131165407;
			
			public const int bottom_sheet_behavior = 2131165236;
			
			public const int calcualtedBets = 2131165401;
			
			public const int calcualtedBetsListIsEmpty = 2131165400;
			
			public const int callingForOperator = 2131165586;
			
			public const int cancel = 2131165461;
			
			public const int canceled = 2131165409;
			
			public const int championship = 2131165412;
			
			public const int character_counter_pattern = 2131165237;
			
			public const int checkForUpdates = 2131165534;
			
			public const int checkout = 2131165373;
			
			public const int checkoutVIP = 2131165504;
			
			public const int clear = 2131165375;
			
			public const int closeHelpdeskDislogAsk = 2131165594;
			
			public const int coeff = 2131165494;
			
			public const int coefficient = 2131165396;
			
			public const int collapse_all_btn_title = 2131165367;
			
			public const int commission = 2131165512;
			
			/// <summary>
			/// The common_ group is ordered by name, but its values are not. This entry is
			/// 2131165208, while common_google_play_services_enable_button, listed next, is
			/// 2131165194, fourteen lower.
			/// </summary>
			public const int common_google_play_services_api_unavailable_text = 2131165208;
			
			public const int common_google_play_services_enable_button = 2131165194;
			
			public const int common_google_play_services_enable_text = 2131165193;
			
			public const int common_google_play_services_enable_title = 2131165192;
			
			public const int common_google_play_services_install_button = 2131165191;
			
			public const int common_google_play_services_install_text_phone = 2131165189;
			
			public const int common_google_play_services_install_text_tablet = 2131165190;
			
			public const int common_google_play_services_install_title = 2131165188;
			
			public const int common_google_play_services_invalid_account_text = 2131165203;
			
			public const int common_google_play_services_invalid_account_title = 2131165202;
			
			public const int common_google_play_services_network_error_text = 2131165201;
			
			public const int common_google_play_services_network_error_title = 2131165200;
			
			public const int common_google_play_services_notification_ticker = 2131165187;
			
			public const int common_google_play_services_restricted_profile_text = 2131165212;
			
			public const int common_google_play_services_restricted_profile_title = 2131165211;
			
			public const int common_google_play_services_sign_in_failed_text = 2131165210;
			
			public const int common_google_play_services_sign_in_failed_title = 2131165209;
			
			public const int common_google_play_services_unknown_issue = 2131165186;
			
			public const int common_google_play_services_unsupported_text = 2131165205;
			
			public const int common_google_play_services_unsupported_title = 2131165204;
			
			public const int common_google_play_services_update_button = 2131165206;
			
			public const int common_google_play_services_update_text = 2131165196;
			
			public const int common_google_play_services_update_title = 2131165195;
			
			public const int common_google_play_services_updating_text = 2131165199;
			
			public const int common_google_play_services_updating_title = 2131165198;
			
			public const int common_google_play_services_wear_update_text = 2131165197;
			
			public const int common_open_on_phone = 2131165207;
			
			public const int common_signin_button_text = 2131165213;
			
			public const int common_signin_button_text_long = 2131165214;
			
			public const int completeCheckout = 2131165467;
			
			public const int completeVipCheckout = 2131165505;
			
			public const int completed = 2131165408;
			
			public const int connectionPreferences = 2131165610;
			
			public const int countryPrefix = 2131165519;
			
			public const int crash_dialog_message = 2131165538;
			
			public const int crash_dialog_negative_button = 2131165539;
			
			public const int crash_dialog_positive_button = 2131165540;
			
			public const int crash_dialog_title = 2131165541;
			
			public const int createDepositRequest = 2131165515;
			
			public const int createWithdrawRequest = 2131165516;
			
			public const int creatingDeposit = 2131165513;
			
			public const int creatingWithdraw = 2131165514;
			
			public const int currentBetsListIsEmpty = 2131165392;
			
			public const int currentTotos = 2131165544;
			
			public const int dataBetsRefreshPeriodSummary = 2131165590;
			
			public const int dataBetsRefreshPeriodTitle = 2131165588;
			
			public const int dataRefreshPreferences = 2131165587;
			
			public const int dataScoresRefreshPeriodSummary = 2131165591;
			
			public const int dataScoresRefreshPeriodTitle = 2131165589;
			
			public const int data_display_preferences = 2131165625;
			
			public const int date = 2131165358;
			
			public const int dateChanged = 2131165442;
			
			public const int day_name_format = 2131165239;
			
			public const int depositIsSuccessfullyRequested = 2131165523;
			
			public const int description = 2131165363;
			
			public const int deselect_all_btn_title = 2131165353;
			
			public const int dialogHistoryWillBeSentAtFollowingEmail = 2131165603;
			
			public const int downloadNewVersionAsk = 2131165430;
			
			public const int downloading = 2131165428;
			
			public const int drawing = 2131165549;
			
			public const int ended = 2131165377;
			
			/// <summary>
			/// error (2131165450), generalError (2131165425), generalProblem (2131165491) and
			/// technicalError (2131165560) are four distinct resources. Only the name a caller
			/// picks decides which one is shown.
			/// </summary>
			public const int error = 2131165450;
			
			public const int errorCode = 2131165532;
			
			public const int errorDownloadingUpdate = 2131165542;
			
			public const int errorListingCalculatedBets = 2131165422;
			
			public const int errorListingCurrentBets = 2131165421;
			
			public const int errorListingMessages = 2131165584;
			
			public const int errorListingOperations = 2131165420;
			
			public const int errorListingWithdrawals = 2131165419;
			
			public const int errorReceiveingPaymentSystems = 2131165529;
			
			public const int errorReceivingAccountInfo = 2131165472;
			
			public const int errorReceivingTotoBets = 2131165548;
			
			public const int errorReceivingTotos = 2131165547;
			
			public const int errorRefreshingChampionships = 2131165456;
			
			public const int errorRefreshingEventCoefficients = 2131165457;
			
			public const int errorRefreshingLiveScores = 2131165477;
			
			public const int errorRefreshingStatistics = 2131165596;
			
			public const int errorSendingHistory = 2131165606;
			
			public const int errorSendingMessage = 2131165583;
			
			public const int error_calling_operators = 2131165571;
			
			public const int error_incorrect_data_specified_msg = 2131165483;
			
			public const int error_loading_segments = 2131165622;
			
			public const int error_refresh_events_msg = 2131165329;
			
			public const int error_refresh_events_msg_no_data = 2131165330;
			
			public const int error_refresh_operations_msg = 2131165331;
			
			public const int error_refresh_scores_msg = 2131165324;
			
			public const int error_refresh_scores_msg_bad_data = 2131165325;
			
			public const int error_refresh_scores_msg_no_data = 2131165326;
			
			public const int error_refresh_sport_types_msg = 2131165327;
			
			public const int error_refresh_sport_types_msg_no_data = 2131165328;
			
			/// <summary>
			/// The @ prefix lets the C# keyword event be used as an identifier. The field's real
			/// name is event, which is why it sorts between error_refresh_sport_types_msg_no_data
			/// and eventBeginDateFilter. Callers write Resource.String.@event to reach 2131165394.
			/// </summary>
			public const int @event = 2131165394;
			
			public const int eventBeginDateFilter = 2131165485;
			
			public const int eventDate = 2131165393;
			
			public const int eventHasBegan = 2131165444;
			
			public const int event_already_started = 2131165615;
			
			public const int eventsCnt = 2131165561;
			
			public const int eventsList = 2131165468;
			
			public const int exitApplicationAsk = 2131165427;
			
			public const int expand_all_btn_title = 2131165366;
			
			public const int expired = 2131165508;
			
			public const int express = 2131165415;
			
			public const int filterSportTypesMenu = 2131165334;
			
			public const int filter_btn_title = 2131165322;
			
			public const int forPayoff = 2131165399;
			
			public const int fullVersionDescription = 2131165570;
			
			public const int full_date_format = 2131165242;
			
			public const int generalError = 2131165425;
			
			public const int generalProblem = 2131165491;
			
			public const int guestAccountActionIsForbidden = 2131165559;
			
			public const int hasDependentEvents = 2131165533;
			
			public const int help = 2131165479;
			
			public const int help_btn_title = 2131165460;
			
			public const int helpdeskMessageIsAvailable = 2131165598;
			
			public const int historySuccessfullySent = 2131165605;
			
			/// <summary>
			/// The hockeyapp_ entries form one run in listing order. It starts at 2131165243 here
			/// and ends at 2131165309 with hockeyapp_update_mandatory_toast, 67 names across 67
			/// values.
			/// </summary>
			public const int hockeyapp_crash_dialog_app_name_fallback = 2131165243;
			
			public const int hockeyapp_crash_dialog_message = 2131165244;
			
			public const int hockeyapp_crash_dialog_negative_button = 2131165245;
			
			public const int hockeyapp_crash_dialog_neutral_button = 2131165246;
			
			public const int hockeyapp_crash_dialog_positive_button = 2131165247;
			
			public const int hockeyapp_crash_dialog_title = 2131165248;
			
			public const int hockeyapp_dialog_error_message = 2131165249;
			
			public const int hockeyapp_dialog_error_title = 2131165250;
			
			public const int hockeyapp_dialog_negative_button = 2131165251;
			
			public const int hockeyapp_dialog_positive_button = 2131165252;
			
			public const int hockeyapp_download_failed_dialog_message = 2131165253;
			
			public const int hockeyapp_download_failed_dialog_negative_button = 2131165254;
			
			public const int hockeyapp_download_failed_dialog_positive_button = 2131165255;
			
			public const int hockeyapp_download_failed_dialog_title = 2131165256;
			
			public const int hockeyapp_error_no_network_message = 2131165257;
			
			public const int hockeyapp_expiry_info_text = 2131165258;
			
			public const int hockeyapp_expiry_info_title = 2131165259;
			
			public const int hockeyapp_feedback_attach_file = 2131165260;
			
			public const int hockeyapp_feedback_attach_picture = 2131165261;
			
			public const int hockeyapp_feedback_attachment_button_text = 2131165262;
			
			public const int hockeyapp_feedback_attachment_error = 2131165263;
			
			public const int hockeyapp_feedback_attachment_loading = 2131165264;
			
			public const int hockeyapp_feedback_email_hint = 2131165265;
			
			public const int hockeyapp_feedback_failed_text = 2131165266;
			
			public const int hockeyapp_feedback_failed_title = 2131165267;
			
			public const int hockeyapp_feedback_generic_error = 2131165268;
			
			public const int hockeyapp_feedback_last_updated_text = 2131165269;
			
			public const int hockeyapp_feedback_max_attachments_allowed = 2131165270;
			
			public const int hockeyapp_feedback_message_hint = 2131165271;
			
			public const int hockeyapp_feedback_name_hint = 2131165272;
			
			public const int hockeyapp_feedback_refresh_button_text = 2131165273;
			
			public const int hockeyapp_feedback_response_button_text = 2131165274;
			
			public const int hockeyapp_feedback_select_file = 2131165275;
			
			public const int hockeyapp_feedback_select_picture = 2131165276;
			
			public const int hockeyapp_feedback_send_button_text = 2131165277;
			
			public const int hockeyapp_feedback_send_generic_error = 2131165278;
			
			public const int hockeyapp_feedback_send_network_error = 2131165279;
			
			public const int hockeyapp_feedback_subject_hint = 2131165280;
			
			public const int hockeyapp_feedback_title = 2131165281;
			
			public const int hockeyapp_feedback_validate_email_empty = 2131165282;
			
			public const int hockeyapp_feedback_validate_email_error = 2131165283;
			
			public const int hockeyapp_feedback_validate_name_error = 2131165284;
			
			public const int hockeyapp_feedback_validate_subject_error = 2131165285;
			
			public const int hockeyapp_feedback_validate_text_error = 2131165286;
			
			public const int hockeyapp_login_email_hint = 2131165287;
			
			public const int hockeyapp_login_headline_text = 2131165288;
			
			public const int hockeyapp_login_login_button_text = 2131165289;
			
			public const int hockeyapp_login_missing_credentials_toast = 2131165290;
			
			public const int hockeyapp_login_password_hint = 2131165291;
			
			public const int hockeyapp_paint_dialog_message = 2131165292;
			
			public const int hockeyapp_paint_dialog_negative_button = 2131165293;
			
			public const int hockeyapp_paint_dialog_neutral_button = 2131165294;
			
			public const int hockeyapp_paint_dialog_positive_button = 2131165295;
			
			public const int hockeyapp_paint_indicator_toast = 2131165296;
			
			public const int hockeyapp_paint_menu_clear = 2131165297;
			
			public const int hockeyapp_paint_menu_save = 2131165298;
			
			public const int hockeyapp_paint_menu_undo = 2131165299;
			
			public const int hockeyapp_permission_dialog_negative_button = 2131165300;
			
			public const int hockeyapp_permission_dialog_positive_button = 2131165301;
			
			public const int hockeyapp_permission_update_message = 2131165302;
			
			public const int hockeyapp_permission_update_title = 2131165303;
			
			public const int hockeyapp_update_button = 2131165304;
			
			public const int hockeyapp_update_dialog_message = 2131165305;
			
			public const int hockeyapp_update_dialog_negative_button = 2131165306;
			
			public const int hockeyapp_update_dialog_positive_button = 2131165307;
			
			public const int hockeyapp_update_dialog_title = 2131165308;
			
			public const int hockeyapp_update_mandatory_toast = 2131165309;
			
			public const int homeScreen = 2131165500;
			
			public const int income = 2131165410;
			
			public const int incorrectDataSpecified = 2131165448;
			
			public const int incorrectServerReply = 2131165488;
			
			public const int inputEmailForHistorySending = 2131165602;
			
			public const int inputMessageHere = 2131165582;
			
			public const int internetConnectionIsUnavailable = 2131165470;
			
			public const int invalid_date = 2131165240;
			
			public const int itemsCheckoutErrors = 2131165447;
			
			public const int jackpotAndPool = 2131165545;
			
			public const int keepLogin = 2131165498;
			
			public const int keep_screen_on = 2131165608;
			
			public const int leaveYourMessage = 2131165574;
			
			public const int leaveYourMessageDescription = 2131165575;
			
			public const int library_name = 2131165238;
			
			public const int lineChanges = 2131165385;
			
			public const int lite_version_btn_title = 2131165569;
			
			public const int live = 2131165418;
			
			public const int liveBet = 2131165382;
			
			public const int liveCalendar = 2131165484;
			
			public const int livebets_btn_title = 2131165316;
			
			public const int livescores_btn_title = 2131165317;
			
			public const int loading = 2131165613;
			
			public const int loading_events = 2131165313;
			
			public const int loading_scores = 2131165311;
			
			public const int loading_segments = 2131165624;
			
			public const int loading_sport_types = 2131165312;
			
			public const int login = 2131165403;
			
			public const int longTerm = 2131165474;
			
			public const int makingTotoCheckout = 2131165556;
			
			public const int messageCategory = 2131165573;
			
			public const int minimalDeposit = 2131165521;
			
			public const int minimalWithdraw = 2131165522;
			
			public const int minimum = 2131165553;
			
			public const int minuteSymbol = 2131165509;
			
			public const int month_name_format = 2131165241;
			
			public const int month_selection = 2131165617;
			
			public const int na = 2131165466;
			
			public const int navigate_to_live = 2131165614;
			
			public const int networkTroubles = 2131165489;
			
			public const int news_btn_title = 2131165459;
			
			public const int no = 2131165531;
			
			public const int noData = 2131165482;
			
			public const int noDepositPaymentSystemsAvailable = 2131165526;
			
			public const int noSum = 2131165383;
			
			public const int noTotoBetsAvailable = 2131165551;
			
			public const int noTotosAvailable = 2131165550;
			
			public const int noWithdrawPaymentSystemsAvailable = 2131165527;
			
			public const int notMoreMaxVip = 2131165592;
			
			public const int notificationPreferences = 2131165599;
			
			public const int notification_sound = 2131165600;
			
			public const int nr = 2131165525;
			
			public const int number = 2131165413;
			
			public const int odinar = 2131165433;
			
			/// <summary>
			/// odinars_only (2131165597), odinar above (2131165433), ordinar (2131165414) and
			/// ordinarOnly (2131165387) are four separate constants. Their similar spellings are
			/// easy to confuse when editing, and a mix-up compiles cleanly and shows a different
			/// string.
			/// </summary>
			public const int odinars_only = 2131165597;
			
			public const int offlineMessageIsSent = 2131165585;
			
			public const int ok = 2131165453;
			
			public const int online = 2131165376;
			
			public const int onlyOrdinarIsAllowed = 2131165432;
			
			public const int operationsListIsEmpty = 2131165390;
			
			public const int operatorsUnavailable = 2131165580;
			
			public const int operatorsUnavailableDescription = 2131165581;
			
			public const int ordinar = 2131165414;
			
			public const int ordinarOnly = 2131165387;
			
			public const int outcome = 2131165411;
			
			public const int overalCoefficient = 2131165372;
			
			public const int pending = 2131165507;
			
			public const int phoneNumber = 2131165520;
			
			public const int pleaseWait = 2131165440;
			
			public const int poolDistributionByEvents = 2131165564;
			
			public const int potWin = 2131165495;
			
			/// <summary>
			/// potentialWin (2131165380) and potWin above (2131165495) are separate IDs, as are
			/// coefficient (2131165396) and coeff (2131165494). Switching between the long and
			/// short forms changes which resource is loaded.
			/// </summary>
			public const int potentialWin = 2131165380;
			
			public const int previousTotos = 2131165555;
			
			public const int prizeDistribution = 2131165563;
			
			public const int refresh_btn_title = 2131165321;
			
			public const int regular = 2131165473;
			
			public const int requestHistory = 2131165593;
			
			public const int requestTimeouted = 2131165471;
			
			public const int requested = 2131165406;
			
			public const int result = 2131165397;
			
			public const int retry = 2131165536;
			
			public const int rules = 2131165511;
			
			public const int rur = 2131165398;
			
			public const int scores_btn_title = 2131165315;
			
			public const int screenPreferences = 2131165607;
			
			public const int search = 2131165604;
			
			public const int selectDate = 2131165486;
			
			public const int selectSportTypes = 2131165424;
			
			public const int selectSystemType = 2131165464;
			
			public const int select_all_btn_title = 2131165354;
			
			public const int select_application_segment_description = 2131165623;
			
			public const int selectedDepositType = 2131165517;
			
			public const int selectedWithdrawType = 2131165518;
			
			public const int send = 2131165579;
			
			public const int sendErrorReport = 2131165434;
			
			/// <summary>
			/// settings (2131165478) is a different constant from Settings (2131165347) and from
			/// settings_btn_title (2131165320). The case difference alone separates the first two.
			/// </summary>
			public const int settings = 2131165478;
			
			public const int settings_btn_title = 2131165320;
			
			public const int show_events_period = 2131165626;
			
			public const int show_events_period_summary = 2131165627;
			
			public const int statistics = 2131165595;
			
			public const int status_bar_notification_info_overflow = 2131165234;
			
			/// <summary>
			/// sum (2131165374) and Sum (2131165359) differ only by case and resolve to different
			/// resources. The same holds for type and Type further down.
			/// </summary>
			public const int sum = 2131165374;
			
			public const int sumOverflow = 2131165386;
			
			public const int sumUnderflow = 2131165384;
			
			public const int suspended = 2131165441;
			
			public const int system = 2131165417;
			
			public const int systemSumOverflow = 2131165446;
			
			public const int systemType = 2131165463;
			
			public const int technicalError = 2131165560;
			
			public const int total = 2131165405;
			
			public const int toto = 2131165416;
			
			public const int totoRules = 2131165554;
			
			public const int toto_btn_title = 2131165458;
			
			public const int tryAgain = 2131165510;
			
			/// <summary>
			/// type is 2131165381, while Type near the top is 2131165362.
			/// </summary>
			public const int type = 2131165381;
			
			public const int unreaded_helpdesk_messages = 2131165621;
			
			public const int updateDownloadIsInterruptedByUser = 2131165543;
			
			public const int update_available = 2131165618;
			
			public const int useKeepScreenOn = 2131165609;
			
			public const int useSoundWhenNotificationArrives = 2131165601;
			
			/// <summary>
			/// useWebsocket (2131165612) and use_websocket below (2131165611) differ only by the
			/// underscore and capitalisation, yet they are distinct IDs, and the one listed second
			/// has the lower value.
			/// </summary>
			public const int useWebsocket = 2131165612;
			
			public const int use_websocket = 2131165611;
			
			public const int variantsCount = 2131165465;
			
			public const int vars = 2131165557;
			
			public const int version = 2131165499;
			
			public const int versionIsCurrent = 2131165535;
			
			public const int versionIsOutdated = 2131165537;
			
			public const int waitForPreviousReqCompletion = 2131165449;
			
			public const int welcomeToBeltetra = 2131165378;
			
			public const int withdrawIsSuccessfullyRequested = 2131165524;
			
			public const int withdrawalListIsEmpty = 2131165391;
			
			public const int wonBets = 2131165565;
			
			public const int wonBetsCountAndPercentage = 2131165568;
			
			public const int wrongLoginOrPassword = 2131165437;
			
			public const int wrongSumValueSpecified = 2131165480;
			
			public const int yes = 2131165530;
			
			public const int yourAccountIsBlocked = 2131165496;
			
			public const int yourBetIsAccepted = 2131165469;
			
			public const int yourBetsIsAccepted = 2131165426;
			
			public const int yourBidIsAwaitingForAccept = 2131165506;
			
			public const int yourEmail = 2131165577;
			
			public const int yourName = 2131165576;
			
			public const int yourQuestion = 2131165578;
			
			/// <summary>
			/// A static constructor runs once, before the first instance is created or the first
			/// non-const static member is touched. Reading a const such as Resource.String.Amount
			/// compiles to a literal, so that read does not by itself run this constructor.
			/// </summary>
			static String()
			{
				// Passes resource ID bookkeeping to the Xamarin.Android runtime; the call takes no
				// arguments and returns nothing. If it throws, .NET wraps the exception in a
				// TypeInitializationException, and every later static access to this class raises
				// that same error.
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// The private constructor means no code outside the class can create an instance, so
			/// the class only holds constants. With no instances, static access is the sole way the
			/// static constructor above can be triggered.
			/// </summary>
			private String()
			{
			}
		}
	}
}
#pragma warning restore 1591
