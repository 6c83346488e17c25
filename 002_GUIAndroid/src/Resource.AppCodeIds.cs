#pragma warning disable 1591

// The resource ids the app's code names that the other Resource files do not define. Each
// value is unique across all the Resource classes; those of a class the other files have
// continue from its highest value there, the others start a type of their own.
namespace GUIAndroid
{
	public partial class Resource
	{
		public partial class Animation
		{
			/// <summary>
			/// Names here run in alphabetical order ignoring case, and values rise by one with
			/// them. The 23 animations run from 2130968576 to 2130968598, so a new one takes
			/// 2130968599 to stay unique across the Resource classes.
			/// </summary>
			public const int animation_appear = 2130968576;
			public const int animation_disappear = 2130968577;
			public const int back_in = 2130968578;
			public const int back_out = 2130968579;
			public const int circular_rotation = 2130968580;
			public const int fadein = 2130968581;
			public const int fadeout = 2130968582;
			public const int hold = 2130968583;
			public const int pull_from_right = 2130968584;
			public const int refresh_rotate = 2130968585;
			public const int side_slide_in = 2130968586;
			public const int side_slide_in_back = 2130968587;
			public const int side_slide_out = 2130968588;
			public const int side_slide_out_back = 2130968589;
			public const int slide_from_right = 2130968590;
			public const int slide_in_left = 2130968591;
			public const int slide_in_right = 2130968592;
			public const int slide_out_left = 2130968593;
			public const int slide_out_right = 2130968594;
			public const int slide_to_left = 2130968595;
			public const int translateHcenter = 2130968596;
			public const int zoom_forward_in = 2130968597;
			public const int zoom_forward_out = 2130968598;
			
			/// <summary>
			/// Const fields are copied into the reading code at compile time, so reading a value
			/// does not run this static constructor. It runs only on some other first use of the
			/// class.
			/// </summary>
			static Animation()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			/// <summary>
			/// The private constructor allows no instances; the class only groups constants.
			/// </summary>
			private Animation()
			{
			}
		}
		
		public partial class Array
		{
			/// <summary>
			/// Three arrays, 2131296256 to 2131296258; a new one takes 2131296259.
			/// </summary>
			public const int BetsFilterByDateEntries = 2131296256;
			public const int championships_date_filters_array = 2131296257;
			public const int time_filter = 2131296258;
			
			/// <summary>
			/// Const reads do not trigger this static constructor, as with Animation.
			/// </summary>
			static Array()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Array()
			{
			}
		}
		
		public partial class Attribute
		{
			/// <summary>
			/// Two attributes, 2130771968 and 2130771969; a new one takes 2130771970.
			/// </summary>
			public const int colorAccent = 2130771968;
			public const int colorPrimary = 2130771969;
			
			/// <summary>
			/// Const reads do not trigger this static constructor, as with Animation.
			/// </summary>
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute()
			{
			}
		}
		
		public partial class Color
		{
			/// <summary>
			/// Eight colors, 2131492864 to 2131492871; a new one takes 2131492872.
			/// </summary>
			public const int Grey = 2131492864;
			public const int logo_green = 2131492865;
			public const int partial_green_4 = 2131492866;
			public const int partial_red = 2131492867;
			public const int partial_white = 2131492868;
			public const int text_gray = 2131492869;
			public const int text_green = 2131492870;
			public const int text_normal = 2131492871;
			
			/// <summary>
			/// Const reads do not trigger this static constructor, as with Animation.
			/// </summary>
			static Color()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color()
			{
			}
		}
		
		public partial class Drawable
		{
			/// <summary>
			/// A partial class may declare its static constructor in only one part. So Drawable,
			/// Id, Integer, Layout, Menu and String, which other Resource files share, have none
			/// here, while the classes declared only here do. Following the header, these continue
			/// from the highest value the other files give. The 36 drawables run from 2130837842 to
			/// 2130837877, so a new one takes 2130837878.
			/// </summary>
			public const int account_logout = 2130837842;
			public const int drawer_shadow = 2130837843;
			public const int even_bet_list_drawer = 2130837844;
			public const int events_filter_off_icon = 2130837845;
			public const int events_filter_on_icon = 2130837846;
			public const int ic_action_filter_active = 2130837847;
			public const int ic_actionbar_icon_filter = 2130837848;
			public const int ic_actionbar_icon_filter_active = 2130837849;
			public const int ic_filter = 2130837850;
			public const int ic_filter_selected = 2130837851;
			public const int ic_sport_generic = 2130837852;
			public const int icn_toolbar_filter = 2130837853;
			public const int icn_toolbar_filter_set = 2130837854;
			public const int icon_filter_off = 2130837855;
			public const int icon_filter_on = 2130837856;
			public const int icon_home_golf = 2130837857;
			public const int icon_home_star = 2130837858;
			public const int icon_home_ticket = 2130837859;
			public const int icon_menu_date_filter = 2130837860;
			public const int icon_menu_date_filter_selected = 2130837861;
			public const int ItemLayoutEven = 2130837862;
			public const int ItemLayoutOdd = 2130837863;
			public const int live_bets_event_items_bg_1 = 2130837864;
			public const int live_bets_event_items_bg_2 = 2130837865;
			public const int main_live_icon = 2130837866;
			public const int navdrawer_calendar = 2130837867;
			public const int navdrawer_helpdesk = 2130837868;
			public const int navdrawer_inplay = 2130837869;
			public const int navdrawer_inplay_scores = 2130837870;
			public const int navdrawer_pre = 2130837871;
			public const int navdrawer_scores = 2130837872;
			public const int odd_bet_list_drawer = 2130837873;
			public const int tblListItemExpandableChildColor = 2130837874;
			public const int tblListItemExpandableChildColor2 = 2130837875;
			public const int white_filter = 2130837876;
			public const int white_filter_off = 2130837877;
		}
		
		public partial class Id
		{
			/// <summary>
			/// The 187 ids run from 2131427715 to 2131427901, so a new one takes 2131427902. The
			/// order rule is the same as for Animation: names ignore case, and values rise with
			/// them.
			/// </summary>
			public const int action_exit = 2131427715;
			public const int action_filter = 2131427716;
			public const int action_five_columns = 2131427717;
			public const int action_help = 2131427718;
			public const int action_home = 2131427719;
			public const int action_refresh = 2131427720;
			public const int action_reset_all = 2131427721;
			public const int action_select_all = 2131427722;
			public const int action_settings = 2131427723;
			public const int additional_scores = 2131427724;
			public const int additional_template_time_block = 2131427725;
			public const int additional_time = 2131427726;
			public const int additional_time_tm_event = 2131427727;
			public const int additionalInfo = 2131427728;
			public const int all_sports_btn = 2131427729;
			public const int am_tv_wrapper_from_event = 2131427730;
			public const int at_twitter_action = 2131427731;
			public const int ba_collapseAllItem = 2131427732;
			public const int ba_expandAllItem = 2131427733;
			public const int ba_filterItem = 2131427734;
			public const int ba_refreshItem = 2131427735;
			public const int begin_time = 2131427736;
			public const int bets_expandable_championships = 2131427737;
			public const int btnGetSports = 2131427738;
			public const int button_cancel = 2131427739;
			public const int button_ok = 2131427740;
			public const int calendarView = 2131427741;
			public const int cbKeepScreenOn = 2131427742;
			public const int cbShowPeriodName = 2131427743;
			public const int championshipListview = 2131427744;
			public const int collapseAll = 2131427745;
			public const int comment_tv_from_event = 2131427746;
			public const int container_colors = 2131427747;
			public const int counter = 2131427748;
			public const int dateTitle = 2131427749;
			public const int drawer_about = 2131427750;
			public const int edtEmail = 2131427751;
			public const int edtMessage = 2131427752;
			public const int edtName = 2131427753;
			public const int etBetsRefreshPeriod = 2131427754;
			public const int etContactDetails = 2131427755;
			public const int etScoresRefreshPeriod = 2131427756;
			public const int event_additional_score_text_view = 2131427757;
			public const int event_begin_date = 2131427758;
			public const int event_begin_time = 2131427759;
			public const int event_children = 2131427760;
			public const int event_data = 2131427761;
			public const int event_date_name = 2131427762;
			public const int event_date_num = 2131427763;
			public const int event_date_text = 2131427764;
			public const int event_description = 2131427765;
			public const int event_expander_image_view = 2131427766;
			public const int event_extra_score = 2131427767;
			public const int event_info_icon = 2131427768;
			public const int event_name = 2131427769;
			public const int event_otherinfos = 2131427770;
			public const int event_score = 2131427771;
			public const int event_score_separator_text_view = 2131427772;
			public const int event_time_value = 2131427773;
			public const int eventAway = 2131427774;
			public const int eventDate = 2131427775;
			public const int eventHome = 2131427776;
			public const int eventTime = 2131427777;
			/// <summary>
			/// Names that differ only in underscores or case, such as expandable_list_view and
			/// expandableListView, or recycler and recycler_view, are separate ids with separate
			/// values. Using one in place of the other finds a different view or none.
			/// </summary>
			public const int expandable_list_view = 2131427778;
			public const int expandableListView = 2131427779;
			public const int expandAll = 2131427780;
			public const int extras_layout = 2131427781;
			public const int extrasCount = 2131427782;
			public const int fab_background = 2131427783;
			public const int filter = 2131427784;
			public const int filter_live_bets_event_values = 2131427785;
			public const int filter_live_bets_event_values_enable_all = 2131427786;
			public const int filter_live_bets_event_values_remove_all = 2131427787;
			public const int firstTeam = 2131427788;
			public const int flag = 2131427789;
			public const int flLanguage = 2131427790;
			public const int flRefresh = 2131427791;
			public const int frag_filter_bytype_applybtn = 2131427792;
			public const int frag_filter_bytype_cancelbtn = 2131427793;
			public const int frag_filter_bytype_list = 2131427794;
			public const int fragment_filter_by_beginTime_cancel = 2131427795;
			public const int fragment_filter_by_begintime_list = 2131427796;
			public const int frame_container = 2131427797;
			public const int GalleryContainer = 2131427798;
			public const int header_buttons = 2131427799;
			public const int header_name = 2131427800;
			public const int hint = 2131427801;
			public const int hint_button = 2131427802;
			public const int home_button_bet = 2131427803;
			public const int home_button_live = 2131427804;
			public const int home_button_live_bet = 2131427805;
			public const int home_button_live_score = 2131427806;
			public const int home_button_score = 2131427807;
			public const int homePageContentFrame = 2131427808;
			public const int intermediate_scores = 2131427809;
			public const int intermediate_scores_event_text_view = 2131427810;
			public const int is_online_icon = 2131427811;
			public const int label = 2131427812;
			public const int lalFragmentExpViewList = 2131427813;
			public const int layout_event_values = 2131427814;
			public const int listitem_filter_content = 2131427815;
			public const int listitem_filter_radiobtn_status = 2131427816;
			public const int live_bets_child_event_no_time = 2131427817;
			public const int live_details_champ_text_view = 2131427818;
			public const int live_details_status_text_view = 2131427819;
			public const int liveNowButton = 2131427820;
			public const int liveScoresEventsListView = 2131427821;
			public const int llName = 2131427822;
			public const int main_bets_count = 2131427823;
			public const int main_expandable_list_view = 2131427824;
			public const int mainLayout = 2131427825;
			public const int menu_button_bet = 2131427826;
			public const int menu_clear = 2131427827;
			public const int menu_collapse_all = 2131427828;
			public const int menu_collapse_expand_checkall = 2131427829;
			public const int menu_date_filter = 2131427830;
			public const int menu_expand_all = 2131427831;
			public const int menu_hide_all = 2131427832;
			public const int menu_refresh = 2131427833;
			public const int menu_select_all = 2131427834;
			/// <summary>
			/// menu_select_all and menu_selectall are two distinct ids, not one id under two
			/// spellings.
			/// </summary>
			public const int menu_selectall = 2131427835;
			public const int menu_sportfilter = 2131427836;
			public const int menu_unselect_all = 2131427837;
			public const int menuCloseDialog = 2131427838;
			public const int menuCollapseAll = 2131427839;
			public const int menuExpandAll = 2131427840;
			public const int menuFilter = 2131427841;
			public const int MenuItemImage = 2131427842;
			public const int MenuItemTitle = 2131427843;
			public const int menuRefresh = 2131427844;
			public const int menuSelectAll = 2131427845;
			public const int menuSelectNone = 2131427846;
			public const int menuSendHistoryViaEmail = 2131427847;
			public const int menuShowAll = 2131427848;
			public const int moreButton = 2131427849;
			public const int new2 = 2131427850;
			public const int next_day = 2131427851;
			public const int numberOfChampionshipsTextView = 2131427852;
			public const int numberOfEventsTextView = 2131427853;
			public const int offline_imageview = 2131427854;
			public const int ordinarLabel = 2131427855;
			public const int pbHeaderProgress = 2131427856;
			public const int pickerMonth = 2131427857;
			public const int pickerYear = 2131427858;
			public const int pre_onlinechat_btnSend = 2131427859;
			public const int pre_onlinechat_Message = 2131427860;
			public const int prev_day = 2131427861;
			public const int pulse = 2131427862;
			public const int recycler = 2131427863;
			public const int recycler_view = 2131427864;
			public const int refresh = 2131427865;
			public const int refresh_odds = 2131427866;
			public const int refreshButton = 2131427867;
			public const int score = 2131427868;
			public const int score_value_text_view = 2131427869;
			public const int secondTeam = 2131427870;
			public const int selectButton = 2131427871;
			public const int showAllButton = 2131427872;
			public const int side_bets_count = 2131427873;
			public const int sidemenu_button_bet = 2131427874;
			public const int sidemenu_button_calendar = 2131427875;
			public const int sidemenu_button_kuponi = 2131427876;
			public const int sidemenu_button_live = 2131427877;
			public const int sidemenu_button_logout = 2131427878;
			public const int sidemenu_button_more = 2131427879;
			public const int sidemenu_button_result = 2131427880;
			public const int sidemenu_button_tv = 2131427881;
			public const int sliding_menu_header_home = 2131427882;
			public const int sliding_menu_header_logo = 2131427883;
			public const int sliding_menu_header_title = 2131427884;
			public const int spnTopic = 2131427885;
			public const int sport_icon = 2131427886;
			public const int sport_logo = 2131427887;
			public const int sport_type_text = 2131427888;
			public const int sportsList = 2131427889;
			public const int sportTypes = 2131427890;
			public const int sportTypesApplyButton = 2131427891;
			public const int sportTypesListView = 2131427892;
			public const int stats_base_button = 2131427893;
			public const int stats_fab_background = 2131427894;
			public const int stats_fab_inner = 2131427895;
			public const int submenu_information = 2131427896;
			public const int teambet_left100_text_view = 2131427897;
			public const int teambet_right100_text_view = 2131427898;
			public const int time_name_tv_from_event = 2131427899;
			public const int tvTips = 2131427900;
			public const int webview = 2131427901;
		}
		
		public partial class Integer
		{
			/// <summary>
			/// Two integers, 2131230729 and 2131230730; a new one takes 2131230731.
			/// </summary>
			public const int bets_config_screen_sliding_menu_margin = 2131230729;
			public const int main_data_autorefresh_interval = 2131230730;
		}
		
		public partial class Layout
		{
			/// <summary>
			/// The 50 layouts run from 2130903191 to 2130903240, so a new one takes 2130903241. The
			/// name order ignores case, so AppMain sorts before bets_events_list_fragment.
			/// </summary>
			public const int AppMain = 2130903191;
			public const int bets_events_list_fragment = 2130903192;
			public const int bets_sports_types_screen = 2130903193;
			public const int BetsEventValuesLayout = 2130903194;
			public const int BetsEventValuesScreenSlidingItem = 2130903195;
			public const int BetsSettingsLayout = 2130903196;
			public const int calendar_dialog = 2130903197;
			public const int CalendarPickerScreen = 2130903198;
			public const int ChampionshipsChildItem = 2130903199;
			public const int ChampionshipSelectionLayout = 2130903200;
			public const int ChampionshipsGroupItem = 2130903201;
			public const int CommonFragmentLayout = 2130903202;
			public const int ContactDetailsHelpdesk = 2130903203;
			public const int DateSelectMenu = 2130903204;
			public const int events_values = 2130903205;
			public const int filter_by_sport_type_activity = 2130903206;
			public const int fr_championships = 2130903207;
			public const int fragment_filter_by_beginTime = 2130903208;
			public const int fragment_filter_by_betType = 2130903209;
			public const int FragmEventStatistics = 2130903210;
			public const int frame_screen = 2130903211;
			public const int home_page_activity_content = 2130903212;
			public const int language_adapter = 2130903213;
			public const int list_item_offline_event = 2130903214;
			public const int listitem_filter_by_betType = 2130903215;
			public const int live_bets_child_item = 2130903216;
			public const int live_event_select = 2130903217;
			public const int LiveBetsSportTypesMenuList = 2130903218;
			public const int LiveBetsSportTypesScreen = 2130903219;
			public const int LiveScoresEventsListFragment = 2130903220;
			public const int LiveSportType = 2130903221;
			public const int MainMenuItemLayout = 2130903222;
			public const int menu = 2130903223;
			public const int menu_lite = 2130903224;
			public const int MonthYearPickerDialog = 2130903225;
			public const int notification = 2130903226;
			public const int OfflineHelpdeskMessageSentLayout = 2130903227;
			public const int OfflineHelpdeskSendMessageLayout = 2130903228;
			public const int onlinechat_messages = 2130903229;
			public const int reloadButton = 2130903230;
			public const int screen_events_list_calendar = 2130903231;
			public const int side_nav_on_other_screens = 2130903232;
			public const int sliding_menu_activity = 2130903233;
			public const int sliding_non_listable_profile_menu = 2130903234;
			public const int SlidingMenu = 2130903235;
			public const int specific_sport_section = 2130903236;
			public const int sporttypes = 2130903237;
			public const int statistics = 2130903238;
			public const int TopicSpinnerDropDownItem = 2130903239;
			public const int TopicSpinnerItem = 2130903240;
		}
		
		public partial class Menu
		{
			/// <summary>
			/// The 18 menus run from 2131755025 to 2131755042, so a new one takes 2131755043.
			/// </summary>
			public const int ba = 2131755025;
			public const int drawer_menu = 2131755026;
			public const int event_screens_menu = 2131755027;
			public const int EventDetails = 2131755028;
			public const int events_list_calendar = 2131755029;
			public const int filter_by_bettype_actions = 2131755030;
			public const int fragment_championships_menu = 2131755031;
			public const int GenericMenu = 2131755032;
			public const int home_page_activity_menu = 2131755033;
			public const int live_bets_values_screen_menu = 2131755034;
			public const int LiveBetsEventsListMenu = 2131755035;
			public const int LiveScoresFragment = 2131755036;
			public const int menu_OfflineEventsSelection = 2131755037;
			public const int onlinechat = 2131755038;
			public const int SideMenu = 2131755039;
			public const int sport_types_filter_menu = 2131755040;
			public const int sporttypesmenu = 2131755041;
			public const int stats_menu = 2131755042;
		}
		
		public partial class String
		{
			/// <summary>
			/// Values rise by one, except that 2131165631 does not appear here, between
			/// autorefreshRate_default and Bets. The 89 strings end at 2131165717, so a new one
			/// takes 2131165718.
			/// </summary>
			public const int About = 2131165628;
			public const int all_bet_types = 2131165629;
			public const int autorefreshRate_default = 2131165630;
			public const int Bets = 2131165632;
			public const int bets_filtering_error_save_config = 2131165633;
			public const int betting_tmp_blocked = 2131165634;
			public const int Cancel = 2131165635;
			public const int cl_retry_axception = 2131165636;
			public const int common_no = 2131165637;
			public const int common_ok = 2131165638;
			public const int common_send = 2131165639;
			public const int Confirm_exit = 2131165640;
			public const int Confirm_exit_no = 2131165641;
			public const int Confirm_exit_yes = 2131165642;
			public const int connection_error = 2131165643;
			/// <summary>
			/// connection_error and connectionError are separate strings with separate values.
			/// </summary>
			public const int connectionError = 2131165644;
			public const int drawer_close = 2131165645;
			public const int Drawer_Exit = 2131165646;
			public const int drawer_open = 2131165647;
			public const int error_communicating_webservice = 2131165648;
			public const int error_communicationErrorHttp = 2131165649;
			public const int error_communicationErrorNetwork = 2131165650;
			public const int error_communicationErrorUnknown = 2131165651;
			public const int error_internetConnection = 2131165652;
			public const int error_invalidLogin = 2131165653;
			public const int error_licenseReadOnlyMaximumExceeded = 2131165654;
			public const int error_networkTimeout = 2131165655;
			public const int error_networkUnreachable = 2131165656;
			public const int error_operationFailed = 2131165657;
			public const int error_sending_text = 2131165658;
			public const int Event_Calendar = 2131165659;
			public const int event_closed = 2131165660;
			public const int generic_error = 2131165661;
			public const int generic_nogameshere = 2131165662;
			public const int generic_noinformationavailable = 2131165663;
			public const int generic_nosportsavailable = 2131165664;
			public const int Helpdesk = 2131165665;
			public const int history_requested = 2131165666;
			public const int lbl_bet = 2131165667;
			public const int lbl_live_bet = 2131165668;
			public const int lbl_live_result = 2131165669;
			public const int lbl_result = 2131165670;
			public const int lbts_error_getting_betting_offers = 2131165671;
			public const int live_autorefresh = 2131165672;
			public const int live_bets_additional_time_template = 2131165673;
			public const int live_bets_intermediate_score = 2131165674;
			public const int live_bets_minutes_postfix = 2131165675;
			public const int live_bets_not_available = 2131165676;
			public const int live_event_loading_error = 2131165677;
			public const int Live_Scores = 2131165678;
			public const int LiveBets = 2131165679;
			public const int LiveBetsSportTypesScreen_couldntGetSports = 2131165680;
			public const int LiveBetsSportTypesScreen_noLiveEvents = 2131165681;
			public const int LiveScores_listIsEmpty = 2131165682;
			public const int LiveScores_loadingDataFromServerError = 2131165683;
			/// <summary>
			/// The _key strings are ids of string resources like the rest; the constants hold the
			/// id, not the text.
			/// </summary>
			public const int LiveScoresEventsListExpandedChampionshipsIds_key = 2131165684;
			public const int LiveScoresFilterIds_key = 2131165685;
			public const int LiveScoresFragment_googleAnalytics_screenName = 2131165686;
			public const int LiveScoresFragment_sportTypesCacheKey = 2131165687;
			public const int Load_stat_error = 2131165688;
			public const int lsel_search_no_events = 2131165689;
			public const int maintitle_livescores = 2131165690;
			public const int message_sent = 2131165691;
			public const int message_sent_problems = 2131165692;
			public const int mins = 2131165693;
			public const int no_data = 2131165694;
			public const int no_filtered_championship_available = 2131165695;
			public const int no_filtered_championship_hint = 2131165696;
			public const int NoEvents = 2131165697;
			public const int NoFilteredEvents = 2131165698;
			public const int OfflineUpdateEventListRetryMessage = 2131165699;
			public const int Ok = 2131165700;
			public const int ProblemLoadingData = 2131165701;
			public const int Raw_EventNoLongerAvailable = 2131165702;
			public const int Raw_GoToLiveEvents = 2131165703;
			public const int Raw_ShowDetails = 2131165704;
			public const int report = 2131165705;
			public const int Scores = 2131165706;
			public const int Select_Language = 2131165707;
			public const int send_history = 2131165708;
			public const int sErrorDownload = 2131165709;
			public const int set_date = 2131165710;
			public const int standard_errorTitle = 2131165711;
			public const int str_filter_bettype = 2131165712;
			public const int title_live = 2131165713;
			public const int type_email = 2131165714;
			public const int undone = 2131165715;
			public const int waiting_for_result = 2131165716;
			public const int warning = 2131165717;
		}
	}
}
#pragma warning restore 1591
