#pragma warning disable 1591

namespace GUIAndroid
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		public partial class Id
		{
			 public const int AwayName = 2131427648;
			 public const int AwayTeamName = 2131427502;
			 public const int BeginDateCancelButton = 2131427551;
			 public const int BeginDateListView = 2131427550;
			 public const int BetsChampionshipsView = 2131427489;
			 public const int BetsEventBeginDate = 2131427498;
			 public const int BetsEventBeginTime = 2131427499;
			 public const int BetsEventComment = 2131427503;
			 public const int BetsEventIntermediateScore = 2131427589;
			 public const int BetsEventScore = 2131427588;
			 public const int BetsEventTime = 2131427590;
			 public const int BetsEventsListView = 2131427494;
			 public const int BetsSportTypesView = 2131427472;
			 public const int BetsTypeLayout = 2131427506;
			 public const int BetsTypeName = 2131427507;
			 public const int BetsValuesContainer = 2131427508;
			 public const int CalendarEventsListView = 2131427520;
			 public const int ChampionshipName = 2131427496;
			 public const int CoefficientsExpandableListView = 2131427495;
			 public const int EventAdditionalScore = 2131427584;
			 public const int EventBeginTime = 2131427578;
			 public const int EventDate = 2131427649;
			 public const int EventIntermediateScore = 2131427583;
			 public const int EventName = 2131427545;
			 public const int EventScore = 2131427582;
			 public const int EventTime = 2131427546;
			 public const int EventTotalScore = 2131427547;
			 public const int HomeName = 2131427580;
			 public const int HomeTeam = 2131427651;
			 public const int HomeTeamName = 2131427501;
			 public const int LiveScoresEventsListView = 2131427595;
			 public const int LiveScoresExpandableList = 2131427594;
			 public const int ScoresDateButton = 2131427663;
			 public const int ScoresEventsListView = 2131427667;
			 public const int ScoresExpandableList = 2131427665;
			 public const int ScoresNextDateButton = 2131427664;
			 public const int ScoresPrevDateButton = 2131427662;
			 public const int ScoresSportName = 2131427666;
			 public const int ShowChampionshipsButton = 2131427473;
			 public const int ShowEventsButton = 2131427487;
			 public const int SportItemTextView = 2131427552;
			 public const int SportName = 2131427693;
			 public const int SportTypesCancelButton = 2131427554;
			 public const int SportTypesListView = 2131427553;
			 public const int SportTypesOkButton = 2131427555;
			 public const int VisualGroupsListView = 2131427556;
			 public const int action0 = 2131427635;
			 public const int action_bar = 2131427426;
			 public const int action_bar_activity_content = 2131427329;
			 public const int action_bar_container = 2131427425;
			 public const int action_bar_root = 2131427421;
			 public const int action_bar_spinner = 2131427330;
			 public const int action_bar_subtitle = 2131427395;
			 public const int action_bar_title = 2131427394;
			 public const int action_context_bar = 2131427427;
			 public const int action_divider = 2131427639;
			 public const int action_menu_divider = 2131427331;
			 public const int action_menu_presenter = 2131427332;
			 public const int action_mode_bar = 2131427423;
			 public const int action_mode_bar_stub = 2131427422;
			 public const int action_mode_close_button = 2131427396;
			 public const int action_search = 2131427709;
			 public const int activity_chooser_view_content = 2131427397;
			 public const int adjust_height = 2131427339;
			 public const int adjust_width = 2131427340;
			 public const int alertTitle = 2131427409;
			 public const int always = 2131427366;
			 public const int auto = 2131427345;
			 public const int app_check_for_updates_btn = 2131427714;
			 public const int app_exit_btn = 2131427701;
			 public const int back_button = 2131427687;
			 public const int bannedMessage = 2131427568;
			 public const int beginning = 2131427363;
			 public const int bottom = 2131427378;
			 public const int btnAction = 2131427673;
			 public const int btnOk = 2131427569;
			 public const int btnSend = 2131427562;
			 public const int btn_all_news = 2131427624;
			 public const int btn_hint_action = 2131427571;
			 public const int btn_show_single_news = 2131427619;
			 public const int buttonPanel = 2131427404;
			 public const int button_add_response = 2131427454;
			 public const int button_attachment = 2131427449;
			 public const int button_login = 2131427459;
			 public const int button_refresh = 2131427455;
			 public const int button_send = 2131427450;
			 public const int button_update = 2131427463;
			 public const int calendar_grid = 2131427632;
			 public const int calendar_view = 2131427526;
			 public const int cancel_action = 2131427636;
			 public const int cart_btn = 2131427700;
			 public const int center = 2131427379;
			 public const int center_horizontal = 2131427380;
			 public const int center_vertical = 2131427381;
			 public const int championships_fragment = 2131427476;
			 public const int championships_frame = 2131427510;
			 public const int checkbox = 2131427418;
			 public const int chronometer = 2131427642;
			 public const int clip_horizontal = 2131427387;
			 public const int clip_vertical = 2131427388;
			 public const int close_dialog_btn = 2131427710;
			 public const int collapseActionView = 2131427367;
			 public const int collapse_all_btn = 2131427708;
			 public const int collapsing_toolbar = 2131427684;
			 public const int content = 2131427690;
			 public const int contentPanel = 2131427410;
			 public const int custom = 2131427416;
			 public const int customPanel = 2131427415;
			 public const int dark = 2131427346;
			 public const int day = 2131427528;
			 public const int decor_content_parent = 2131427424;
			 public const int default_activity_button = 2131427400;
			 public const int delimiter = 2131427477;
			 public const int deselect_all_btn = 2131427706;
			 public const int design_bottom_sheet = 2131427530;
			 public const int design_menu_item_action_area = 2131427537;
			 public const int design_menu_item_action_area_stub = 2131427536;
			 public const int design_menu_item_text = 2131427535;
			 public const int design_navigation_view = 2131427534;
			 public const int disableHome = 2131427351;
			 public const int drawer_layout = 2131427470;
			 public const int edit_query = 2131427428;
			 public const int end = 2131427364;
			 public const int end_padder = 2131427647;
			 public const int enterAlways = 2131427371;
			 public const int enterAlwaysCollapsed = 2131427372;
			 public const int etEmail = 2131427560;
			 public const int etMessage = 2131427561;
			 public const int etName = 2131427559;
			 public const int events_frame = 2131427478;
			 public const int exitUntilCollapsed = 2131427373;
			 public const int expand_activities_button = 2131427398;
			 public const int expand_all_btn = 2131427707;
			 public const int expanded_menu = 2131427417;
			 public const int fab_filter = 2131427593;
			 public const int fab_live_cart = 2131427591;
			 public const int fill = 2131427389;
			 public const int fill_horizontal = 2131427390;
			 public const int fill_vertical = 2131427382;
			 public const int filter_btn = 2131427698;
			 public const int @fixed = 2131427392;
			 public const int fragment_container = 2131427654;
			 public const int frameContent = 2131427475;
			 public const int help_btn = 2131427704;
			 public const int home = 2131427333;
			 public const int homeAsUp = 2131427352;
			 public const int ibLongTerm = 2131427485;
			 public const int ibRegular = 2131427481;
			 public const int ibSelect = 2131427543;
			 public const int ibStats = 2131427505;
			 public const int ib_next_news = 2131427621;
			 public const int ib_prev_news = 2131427618;
			 public const int ib_section = 2131427625;
			 public const int ib_subsection = 2131427629;
			 public const int icon = 2131427402;
			 public const int icon_only = 2131427342;
			 public const int ifRoom = 2131427368;
			 public const int image = 2131427399;
			 public const int imageView1 = 2131427658;
			 public const int info = 2131427646;
			 public const int input_email = 2131427445;
			 public const int input_message = 2131427447;
			 public const int input_name = 2131427444;
			 public const int input_password = 2131427458;
			 public const int input_subject = 2131427446;
			 public const int item_icon = 2131427538;
			 public const int item_title = 2131427540;
			 public const int item_touch_helper_previous_elevation = 2131427328;
			 public const int items_count = 2131427527;
			 public const int ivAddTime = 2131427466;
			 public const int ivExtraScores = 2131427652;
			 public const int ivIcon = 2131427572;
			 public const int ivLanguage = 2131427573;
			 public const int ivSportIcon = 2131427541;
			 public const int ivUpdate = 2131427680;
			 public const int label_author = 2131427694;
			 public const int label_date = 2131427695;
			 public const int label_last_updated = 2131427452;
			 public const int label_message = 2131427441;
			 public const int label_text = 2131427696;
			 public const int label_title = 2131427461;
			 public const int label_version = 2131427462;
			 public const int left = 2131427383;
			 public const int light = 2131427347;
			 public const int line = 2131427597;
			 public const int line1 = 2131427640;
			 public const int line3 = 2131427644;
			 public const int linearLayout1 = 2131427544;
			 public const int listMode = 2131427348;
			 public const int listView = 2131427575;
			 public const int list_attachments = 2131427697;
			 public const int list_feedback_messages = 2131427456;
			 public const int list_item = 2131427401;
			 public const int list_menu = 2131427474;
			 public const int live = 2131427601;
			 public const int live_calendar = 2131427603;
			 public const int live_cart_counter = 2131427592;
			 public const int live_scores = 2131427602;
			 public const int llAddTime = 2131427465;
			 public const int llBets = 2131427608;
			 public const int llBotom = 2131427557;
			 public const int llBottom = 2131427549;
			 public const int llChampTypeSelector = 2131427479;
			 public const int llCoefficientsLayout = 2131427469;
			 public const int llError = 2131427471;
			 public const int llEventClickable = 2131427517;
			 public const int llEventInfo = 2131427515;
			 public const int llLiteViersion = 2131427607;
			 public const int llLiteViersionContainer = 2131427606;
			 public const int llLiveBets = 2131427610;
			 public const int llLiveCalendar = 2131427614;
			 public const int llLiveScores = 2131427611;
			 public const int llLongTerm = 2131427484;
			 public const int llNews = 2131427612;
			 public const int llRegular = 2131427480;
			 public const int llRequestError = 2131427657;
			 public const int llRowsLayout = 2131427493;
			 public const int llScores = 2131427609;
			 public const int llSettings = 2131427613;
			 public const int llSport = 2131427668;
			 public const int llStatusInfo = 2131427577;
			 public const int llTop = 2131427675;
			 public const int llToto = 2131427615;
			 public const int llUpdate = 2131427677;
			 public const int llVertical = 2131427500;
			 public const int ll_news_content = 2131427620;
			 public const int lvItems = 2131427567;
			 public const int lvMenuItems = 2131427674;
			 public const int main_appbar = 2131427683;
			 public const int main_screen_btn = 2131427702;
			 public const int media_actions = 2131427638;
			 public const int menu = 2131427691;
			 public const int menu_animation = 2131427656;
			 public const int menu_footer = 2131427676;
			 public const int middle = 2131427365;
			 public const int mini = 2131427391;
			 public const int multiply = 2131427358;
			 public const int navigation_header_container = 2131427533;
			 public const int never = 2131427369;
			 public const int next_month = 2131427631;
			 public const int none = 2131427341;
			 public const int normal = 2131427349;
			 public const int notifications_btn = 2131427713;
			 public const int npMonth = 2131427633;
			 public const int npYear = 2131427634;
			 public const int parallax = 2131427376;
			 public const int parentPanel = 2131427406;
			 public const int pbLoading = 2131427522;
			 public const int pin = 2131427377;
			 public const int prev_month = 2131427630;
			 public const int progress_circular = 2131427334;
			 public const int progress_horizontal = 2131427335;
			 public const int quick_bet_btn = 2131427712;
			 public const int quick_return_bar = 2131427558;
			 public const int radio = 2131427420;
			 public const int rbSelect = 2131427655;
			 public const int refresh_btn = 2131427699;
			 public const int refresher = 2131427488;
			 public const int request_history_btn = 2131427711;
			 public const int right = 2131427384;
			 public const int rlMainScores = 2131427650;
			 public const int rlTopHeader = 2131427497;
			 public const int rl_additional_info = 2131427617;
			 public const int rl_news = 2131427616;
			 public const int scores = 2131427598;
			 public const int screen = 2131427359;
			 public const int scroll = 2131427374;
			 public const int scrollIndicatorDown = 2131427414;
			 public const int scrollIndicatorUp = 2131427411;
			 public const int scrollView = 2131427412;
			 public const int scrollView1 = 2131427523;
			 public const int scrollable = 2131427393;
			 public const int search_badge = 2131427430;
			 public const int search_bar = 2131427429;
			 public const int search_button = 2131427431;
			 public const int search_close_btn = 2131427436;
			 public const int search_edit_frame = 2131427432;
			 public const int search_go_btn = 2131427438;
			 public const int search_mag_icon = 2131427433;
			 public const int search_plate = 2131427434;
			 public const int search_src_text = 2131427435;
			 public const int search_voice_btn = 2131427439;
			 public const int select_all_btn = 2131427705;
			 public const int select_dialog_listview = 2131427440;
			 public const int settings_btn = 2131427703;
			 public const int shortcut = 2131427419;
			 public const int showCustom = 2131427353;
			 public const int showHome = 2131427354;
			 public const int showTitle = 2131427355;
			 public const int snackbar_action = 2131427532;
			 public const int snackbar_text = 2131427531;
			 public const int snap = 2131427375;
			 public const int spCategory = 2131427565;
			 public const int spSegments = 2131427671;
			 public const int spacer = 2131427405;
			 public const int spinnerTarget = 2131427525;
			 public const int split_action_bar = 2131427336;
			 public const int sport_types_fragment = 2131427509;
			 public const int src_atop = 2131427360;
			 public const int src_in = 2131427361;
			 public const int src_over = 2131427362;
			 public const int standard = 2131427343;
			 public const int start = 2131427385;
			 public const int stats = 2131427599;
			 public const int status_bar_latest_event_content = 2131427637;
			 public const int submit_area = 2131427437;
			 public const int tabMode = 2131427350;
			 public const int text = 2131427645;
			 public const int text2 = 2131427643;
			 public const int textSpacerNoButtons = 2131427413;
			 public const int textView1 = 2131427468;
			 public const int text_headline = 2131427457;
			 public const int time = 2131427641;
			 public const int title = 2131427403;
			 public const int title_template = 2131427408;
			 public const int toolbar = 2131427685;
			 public const int toolbar_logo = 2131427686;
			 public const int toolbar_progress = 2131427689;
			 public const int toolbar_title = 2131427688;
			 public const int top = 2131427386;
			 public const int topHeaderAnchor = 2131427587;
			 public const int topPanel = 2131427407;
			 public const int touch_outside = 2131427529;
			 public const int tr_line = 2131427596;
			 public const int tr_live = 2131427600;
			 public const int tr_toto = 2131427605;
			 public const int tr_toto_stroke = 2131427604;
			 public const int tvAction = 2131427661;
			 public const int tvAddTimeValue = 2131427467;
			 public const int tvBeginDate = 2131427514;
			 public const int tvBeginTime = 2131427513;
			 public const int tvBetsCount = 2131427512;
			 public const int tvBettingStatus = 2131427586;
			 public const int tvCallingForOperator = 2131427521;
			 public const int tvChampionship = 2131427516;
			 public const int tvCoefficientName = 2131427490;
			 public const int tvCoefficientValue = 2131427491;
			 public const int tvComment = 2131427519;
			 public const int tvConsole = 2131427524;
			 public const int tvContainerName = 2131427492;
			 public const int tvDate = 2131427511;
			 public const int tvElementName = 2131427542;
			 public const int tvErrorDescription = 2131427659;
			 public const int tvErrorDetails = 2131427660;
			 public const int tvEventName = 2131427518;
			 public const int tvEventPeriod = 2131427585;
			 public const int tvEventScoreExtras = 2131427653;
			 public const int tvExtrasCount = 2131427576;
			 public const int tvHintMessage = 2131427570;
			 public const int tvItemsCount = 2131427482;
			 public const int tvLanguage = 2131427574;
			 public const int tvLongTermCount = 2131427486;
			 public const int tvMessage = 2131427563;
			 public const int tvName = 2131427566;
			 public const int tvOdinarsOnly = 2131427504;
			 public const int tvOnline = 2131427579;
			 public const int tvRegularCount = 2131427483;
			 public const int tvScoreLabel = 2131427581;
			 public const int tvSettings = 2131427678;
			 public const int tvStatus = 2131427670;
			 public const int tvVersion = 2131427692;
			 public const int tv_items_count = 2131427626;
			 public const int tv_live = 2131427628;
			 public const int tv_news_content = 2131427623;
			 public const int tv_news_date = 2131427622;
			 public const int tv_section_title = 2131427627;
			 public const int up = 2131427337;
			 public const int useLogo = 2131427356;
			 public const int vCategory = 2131427564;
			 public const int vDelimiter = 2131427539;
			 public const int vShadowBottom = 2131427682;
			 public const int vShadowBottoms = 2131427679;
			 public const int vShadowTop = 2131427681;
			 public const int view1 = 2131427669;
			 public const int view2 = 2131427672;
			 public const int view_header = 2131427460;
			 public const int view_offset_helper = 2131427338;
			 public const int webView = 2131427548;
			 public const int web_update_details = 2131427464;
			 public const int wide = 2131427344;
			 public const int withText = 2131427370;
			 public const int wrap_content = 2131427357;
			 public const int wrapper_attachments = 2131427448;
			 public const int wrapper_feedback = 2131427443;
			 public const int wrapper_feedback_scroll = 2131427442;
			 public const int wrapper_messages = 2131427451;
			 public const int wrapper_messages_buttons = 2131427453;
			
			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id()
			{
			}
		}
		
		public partial class Integer
		{
			 public const int abc_config_activityDefaultDur = 2131230722;
			 public const int abc_config_activityShortDur = 2131230723;
			 public const int abc_max_action_buttons = 2131230721;
			 public const int bottom_sheet_slide_duration = 2131230727;
			 public const int cancel_button_image_alpha = 2131230724;
			 public const int design_snackbar_text_max_lines = 2131230726;
			 public const int google_play_services_version = 2131230720;
			 public const int num_cols = 2131230728;
			 public const int status_bar_notification_info_maxnum = 2131230725;
			
			static Integer()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer()
			{
			}
			
			internal static int  GetValue(int key)
			{
				switch (key) {
				case 143:
					return 4;
				case 148:
					return 15;
				case 151:
					return -63;
				case 153:
					return 51;
				case 156:
					return 52;
				case 157:
					return 9;
				case 160:
					return 59;
				case 161:
					return 56;
				case 162:
					return -61;
				case 166:
					return 63;
				case 167:
					return -62;
				case 168:
					return 62;
				case 169:
					return 57;
				case 176:
					return -52;
				default:
					return -1;
				}
			}
		}
		
		public partial class Layout
		{
			 public const int abc_action_bar_title_item = 2130903040;
			 public const int abc_action_bar_up_container = 2130903041;
			 public const int abc_action_bar_view_list_nav_layout = 2130903042;
			 public const int abc_action_menu_item_layout = 2130903043;
			 public const int abc_action_menu_layout = 2130903044;
			 public const int abc_action_mode_bar = 2130903045;
			 public const int abc_action_mode_close_item_material = 2130903046;
			 public const int abc_activity_chooser_view = 2130903047;
			 public const int abc_activity_chooser_view_list_item = 2130903048;
			 public const int abc_alert_dialog_button_bar_material = 2130903049;
			 public const int abc_alert_dialog_material = 2130903050;
			 public const int abc_dialog_title_material = 2130903051;
			 public const int abc_expanded_menu_layout = 2130903052;
			 public const int abc_list_menu_item_checkbox = 2130903053;
			 public const int abc_list_menu_item_icon = 2130903054;
			 public const int abc_list_menu_item_layout = 2130903055;
			 public const int abc_list_menu_item_radio = 2130903056;
			 public const int abc_popup_menu_item_layout = 2130903057;
			 public const int abc_screen_content_include = 2130903058;
			 public const int abc_screen_simple = 2130903059;
			 public const int abc_screen_simple_overlay_action_mode = 2130903060;
			 public const int abc_screen_toolbar = 2130903061;
			 public const int abc_search_dropdown_item_icons_2line = 2130903062;
			 public const int abc_search_view = 2130903063;
			 public const int abc_select_dialog_material = 2130903064;
			 public const int activity_expiry_info = 2130903065;
			 public const int activity_feedback = 2130903066;
			 public const int activity_login = 2130903067;
			 public const int activity_update = 2130903068;
			 public const int AdditionalTime = 2130903069;
			 public const int BetBinaryCoefficientItems = 2130903070;
			 public const int Bets = 2130903071;
			 public const int BetsChampionshipsSelect = 2130903072;
			 public const int BetsChampionshipsSelectBak = 2130903073;
			 public const int BetsChampionshipsSelectFragment = 2130903074;
			 public const int BetsCoefficientItem = 2130903075;
			 public const int BetsCoefficientLabelOnlyItem = 2130903076;
			 public const int BetsCoefficientsGroup = 2130903077;
			 public const int BetsContainer = 2130903078;
			 public const int BetsEventsList = 2130903079;
			 public const int BetsEventsListFragment = 2130903080;
			 public const int BetsEventValues = 2130903081;
			 public const int BetsEventValuesFragment = 2130903082;
			 public const int BetsEventValueType = 2130903083;
			 public const int BetsGroup = 2130903084;
			 public const int BetsRow = 2130903085;
			 public const int BetsSportTypes = 2130903086;
			 public const int BetsSportTypesBak = 2130903087;
			 public const int BetsSportTypesFragment = 2130903088;
			 public const int CalculatedBetsDateItem = 2130903089;
			 public const int CalendarEventItem = 2130903090;
			 public const int CalendarEventsList = 2130903091;
			 public const int CalendarEventsScreen = 2130903092;
			 public const int CallingForOperator = 2130903093;
			 public const int Console = 2130903094;
			 public const int counter = 2130903095;
			 public const int custom_spinner = 2130903096;
			 public const int custom_spinner_collapsed = 2130903097;
			 public const int custom_spinner_collapsed_black = 2130903098;
			 public const int custom_spinner_dropdown = 2130903099;
			 public const int DateSelect = 2130903100;
			 public const int day = 2130903101;
			 public const int design_bottom_sheet_dialog = 2130903102;
			 public const int design_layout_snackbar = 2130903103;
			 public const int design_layout_snackbar_include = 2130903104;
			 public const int design_layout_tab_icon = 2130903105;
			 public const int design_layout_tab_text = 2130903106;
			 public const int design_menu_item_action_area = 2130903107;
			 public const int design_navigation_item = 2130903108;
			 public const int design_navigation_item_header = 2130903109;
			 public const int design_navigation_item_separator = 2130903110;
			 public const int design_navigation_item_subheader = 2130903111;
			 public const int design_navigation_menu = 2130903112;
			 public const int design_navigation_menu_item = 2130903113;
			 public const int DrawerListItem = 2130903114;
			 public const int DrawerListSubitem = 2130903115;
			 public const int ElementSelectorFilter = 2130903116;
			 public const int ElementSelectorNavigator = 2130903117;
			 public const int ElementSelectorNavigatorWithIcon = 2130903118;
			 public const int EventCalendarGroup = 2130903119;
			 public const int EventItem = 2130903120;
			 public const int EventStatistics = 2130903121;
			 public const int FilterBeginDate = 2130903122;
			 public const int FilterSportItem = 2130903123;
			 public const int FilterSportTypes = 2130903124;
			 public const int FilterVisualGroups = 2130903125;
			 public const int fragment_quick_return = 2130903126;
			 public const int fragment_update = 2130903127;
			 public const int FullVersion = 2130903128;
			 public const int Helpdesk = 2130903129;
			 public const int HelpdeskAuthorization = 2130903130;
			 public const int HelpdeskMessageItem = 2130903131;
			 public const int HelpdeskOfflineMessage = 2130903132;
			 public const int HelpdeskOnlineAuthorization = 2130903133;
			 public const int HelpdeskOnlineMessages = 2130903134;
			 public const int HelpdeskUserBanned = 2130903135;
			 public const int HintMessage = 2130903136;
			 public const int icon_with_counter = 2130903137;
			 public const int LanguageSelectItem = 2130903138;
			 public const int ListLayout = 2130903139;
			 public const int LiveBets = 2130903140;
			 public const int LiveBetsEventItem = 2130903141;
			 public const int LiveBetsEventValues = 2130903142;
			 public const int LiveBetsEventValuesFragment = 2130903143;
			 public const int LiveScores = 2130903144;
			 public const int LiveScoresEventItem = 2130903145;
			 public const int LiveScoresEventsList = 2130903146;
			 public const int LiveScoresScreen = 2130903147;
			 public const int LoadingIndicator = 2130903148;
			 public const int Main = 2130903149;
			 public const int main_section_with_counter = 2130903150;
			 public const int main_subsection = 2130903151;
			 public const int MainFooter = 2130903152;
			 public const int MainScreenMenuItem = 2130903153;
			 public const int month = 2130903154;
			 public const int MonthYearDialog = 2130903155;
			 public const int notification_media_action = 2130903156;
			 public const int notification_media_cancel_action = 2130903157;
			 public const int notification_template_big_media = 2130903158;
			 public const int notification_template_big_media_narrow = 2130903159;
			 public const int notification_template_lines = 2130903160;
			 public const int notification_template_media = 2130903161;
			 public const int notification_template_part_chronometer = 2130903162;
			 public const int notification_template_part_time = 2130903163;
			 public const int OfflineBetsEventItem = 2130903164;
			 public const int OfflineMessageIsSent = 2130903165;
			 public const int OfflineScoresEventItem = 2130903166;
			 public const int QuickReturn = 2130903167;
			 public const int RadioElementSelectorFilter = 2130903168;
			 public const int refresh_menuitem = 2130903169;
			 public const int RequestError = 2130903170;
			 public const int rotating_image = 2130903171;
			 public const int Scores = 2130903172;
			 public const int Scores_SportItem = 2130903173;
			 public const int ScoresEventsList = 2130903174;
			 public const int ScoresScreen = 2130903175;
			 public const int ScoresSportItem = 2130903176;
			 public const int SegmentSelection = 2130903177;
			 public const int select_dialog_item_material = 2130903178;
			 public const int select_dialog_multichoice_material = 2130903179;
			 public const int select_dialog_singlechoice_material = 2130903180;
			 public const int sliding_menu = 2130903181;
			 public const int slidingmenumain = 2130903182;
			 public const int SlidingMenuTop = 2130903183;
			 public const int SportItem = 2130903184;
			 public const int SportItemGroup = 2130903185;
			 public const int Statistics = 2130903186;
			 public const int support_simple_spinner_dropdown_item = 2130903187;
			 public const int top_icon_with_counter = 2130903188;
			 public const int view_feedback_message = 2130903189;
			 public const int week = 2130903190;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
		
		public partial class Menu
		{
			 public const int Bets = 2131755008;
			 public const int BetsChampionships = 2131755009;
			 public const int BetsCheckable = 2131755010;
			 public const int BetsFoldable = 2131755011;
			 public const int BetsSportType = 2131755012;
			 public const int EventsCalendar = 2131755013;
			 public const int EventsCalendarList = 2131755014;
			 public const int EventStatistics = 2131755015;
			 public const int Helpdesk = 2131755016;
			 public const int HelpdeskCallOperators = 2131755017;
			 public const int HelpdeskOnlineMessages = 2131755018;
			 public const int LiveBets = 2131755019;
			 public const int Main = 2131755020;
			 public const int Scores = 2131755021;
			 public const int SportTypesFilter = 2131755022;
			 public const int SportTypesFilterFragment = 2131755023;
			 public const int Statistics = 2131755024;
			
			static Menu()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu()
			{
			}
		}
		
		public partial class Raw
		{
			 public const int gtm_analytics = 2131099648;
			
			static Raw()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw()
			{
			}
		}
	}
}
#pragma warning restore 1591
