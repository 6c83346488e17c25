#pragma warning disable 1591

namespace GUIAndroid {
	
	
	public partial class Resource {
		
		public partial class Dimension {
			
			// aapt resource value: 0x7f0b0010
			public const int abc_action_bar_content_inset_material = 2131361808;
			
			// aapt resource value: 0x7f0b0004
			public const int abc_action_bar_default_height_material = 2131361796;
			
			// aapt resource value: 0x7f0b0011
			public const int abc_action_bar_default_padding_end_material = 2131361809;
			
			// aapt resource value: 0x7f0b0012
			public const int abc_action_bar_default_padding_start_material = 2131361810;
			
			// aapt resource value: 0x7f0b0014
			public const int abc_action_bar_icon_vertical_padding_material = 2131361812;
			
			// aapt resource value: 0x7f0b0015
			public const int abc_action_bar_overflow_padding_end_material = 2131361813;
			
			// aapt resource value: 0x7f0b0016
			public const int abc_action_bar_overflow_padding_start_material = 2131361814;
			
			// aapt resource value: 0x7f0b0005
			public const int abc_action_bar_progress_bar_size = 2131361797;
			
			// aapt resource value: 0x7f0b0017
			public const int abc_action_bar_stacked_max_height = 2131361815;
			
			// aapt resource value: 0x7f0b0018
			public const int abc_action_bar_stacked_tab_max_width = 2131361816;
			
			// aapt resource value: 0x7f0b0019
			public const int abc_action_bar_subtitle_bottom_margin_material = 2131361817;
			
			// aapt resource value: 0x7f0b001a
			public const int abc_action_bar_subtitle_top_margin_material = 2131361818;
			
			// aapt resource value: 0x7f0b001b
			public const int abc_action_button_min_height_material = 2131361819;
			
			// aapt resource value: 0x7f0b001c
			public const int abc_action_button_min_width_material = 2131361820;
			
			// aapt resource value: 0x7f0b001d
			public const int abc_action_button_min_width_overflow_material = 2131361821;
			
			// aapt resource value: 0x7f0b0003
			public const int abc_alert_dialog_button_bar_height = 2131361795;
			
			// aapt resource value: 0x7f0b001e
			public const int abc_button_inset_horizontal_material = 2131361822;
			
			// aapt resource value: 0x7f0b001f
			public const int abc_button_inset_vertical_material = 2131361823;
			
			// aapt resource value: 0x7f0b0020
			public const int abc_button_padding_horizontal_material = 2131361824;
			
			// aapt resource value: 0x7f0b0021
			public const int abc_button_padding_vertical_material = 2131361825;
			
			// aapt resource value: 0x7f0b0008
			public const int abc_config_prefDialogWidth = 2131361800;
			
			// aapt resource value: 0x7f0b0022
			public const int abc_control_corner_material = 2131361826;
			
			// aapt resource value: 0x7f0b0023
			public const int abc_control_inset_material = 2131361827;
			
			// aapt resource value: 0x7f0b0024
			public const int abc_control_padding_material = 2131361828;
			
			// aapt resource value: 0x7f0b0009
			public const int abc_dialog_fixed_height_major = 2131361801;
			
			// aapt resource value: 0x7f0b000a
			public const int abc_dialog_fixed_height_minor = 2131361802;
			
			// aapt resource value: 0x7f0b000b
			public const int abc_dialog_fixed_width_major = 2131361803;
			
			// aapt resource value: 0x7f0b000c
			public const int abc_dialog_fixed_width_minor = 2131361804;
			
			// aapt resource value: 0x7f0b0025
			public const int abc_dialog_list_padding_vertical_material = 2131361829;
			
			// aapt resource value: 0x7f0b000d
			public const int abc_dialog_min_width_major = 2131361805;
			
			// aapt resource value: 0x7f0b000e
			public const int abc_dialog_min_width_minor = 2131361806;
			
			// aapt resource value: 0x7f0b0026
			public const int abc_dialog_padding_material = 2131361830;
			
			// aapt resource value: 0x7f0b0027
			public const int abc_dialog_padding_top_material = 2131361831;
			
			// aapt resource value: 0x7f0b0028
			public const int abc_disabled_alpha_material_dark = 2131361832;
			
			// aapt resource value: 0x7f0b0029
			public const int abc_disabled_alpha_material_light = 2131361833;
			
			// aapt resource value: 0x7f0b002a
			public const int abc_dropdownitem_icon_width = 2131361834;
			
			// aapt resource value: 0x7f0b002b
			public const int abc_dropdownitem_text_padding_left = 2131361835;
			
			// aapt resource value: 0x7f0b002c
			public const int abc_dropdownitem_text_padding_right = 2131361836;
			
			// aapt resource value: 0x7f0b002d
			public const int abc_edit_text_inset_bottom_material = 2131361837;
			
			// aapt resource value: 0x7f0b002e
			public const int abc_edit_text_inset_horizontal_material = 2131361838;
			
			// aapt resource value: 0x7f0b002f
			public const int abc_edit_text_inset_top_material = 2131361839;
			
			// aapt resource value: 0x7f0b0030
			public const int abc_floating_window_z = 2131361840;
			
			// aapt resource value: 0x7f0b0031
			public const int abc_list_item_padding_horizontal_material = 2131361841;
			
			// aapt resource value: 0x7f0b0032
			public const int abc_panel_menu_list_width = 2131361842;
			
			// aapt resource value: 0x7f0b0033
			public const int abc_search_view_preferred_width = 2131361843;
			
			// aapt resource value: 0x7f0b000f
			public const int abc_search_view_text_min_width = 2131361807;
			
			// aapt resource value: 0x7f0b0034
			public const int abc_seekbar_track_background_height_material = 2131361844;
			
			// aapt resource value: 0x7f0b0035
			public const int abc_seekbar_track_progress_height_material = 2131361845;
			
			// aapt resource value: 0x7f0b0036
			public const int abc_select_dialog_padding_start_material = 2131361846;
			
			// aapt resource value: 0x7f0b0013
			public const int abc_switch_padding = 2131361811;
			
			// aapt resource value: 0x7f0b0037
			public const int abc_text_size_body_1_material = 2131361847;
			
			// aapt resource value: 0x7f0b0038
			public const int abc_text_size_body_2_material = 2131361848;
			
			// aapt resource value: 0x7f0b0039
			public const int abc_text_size_button_material = 2131361849;
			
			// aapt resource value: 0x7f0b003a
			public const int abc_text_size_caption_material = 2131361850;
			
			// aapt resource value: 0x7f0b003b
			public const int abc_text_size_display_1_material = 2131361851;
			
			// aapt resource value: 0x7f0b003c
			public const int abc_text_size_display_2_material = 2131361852;
			
			// aapt resource value: 0x7f0b003d
			public const int abc_text_size_display_3_material = 2131361853;
			
			// aapt resource value: 0x7f0b003e
			public const int abc_text_size_display_4_material = 2131361854;
			
			// aapt resource value: 0x7f0b003f
			public const int abc_text_size_headline_material = 2131361855;
			
			// aapt resource value: 0x7f0b0040
			public const int abc_text_size_large_material = 2131361856;
			
			// aapt resource value: 0x7f0b0041
			public const int abc_text_size_medium_material = 2131361857;
			
			// aapt resource value: 0x7f0b0042
			public const int abc_text_size_menu_material = 2131361858;
			
			// aapt resource value: 0x7f0b0043
			public const int abc_text_size_small_material = 2131361859;
			
			// aapt resource value: 0x7f0b0044
			public const int abc_text_size_subhead_material = 2131361860;
			
			// aapt resource value: 0x7f0b0006
			public const int abc_text_size_subtitle_material_toolbar = 2131361798;
			
			// aapt resource value: 0x7f0b0045
			public const int abc_text_size_title_material = 2131361861;
			
			// aapt resource value: 0x7f0b0007
			public const int abc_text_size_title_material_toolbar = 2131361799;
			
			// aapt resource value: 0x7f0b006b
			public const int calendar_day_headers_padding = 2131361899;
			
			// aapt resource value: 0x7f0b006c
			public const int calendar_days_padding = 2131361900;
			
			// aapt resource value: 0x7f0b006e
			public const int calendar_month_title_bottommargin = 2131361902;
			
			// aapt resource value: 0x7f0b006d
			public const int calendar_month_topmargin = 2131361901;
			
			// aapt resource value: 0x7f0b006f
			public const int calendar_text_big = 2131361903;
			
			// aapt resource value: 0x7f0b0070
			public const int calendar_text_medium = 2131361904;
			
			// aapt resource value: 0x7f0b0071
			public const int calendar_text_small = 2131361905;
			
			// aapt resource value: 0x7f0b0073
			public const int day_margin = 2131361907;
			
			// aapt resource value: 0x7f0b0056
			public const int design_appbar_elevation = 2131361878;
			
			// aapt resource value: 0x7f0b0057
			public const int design_bottom_sheet_modal_elevation = 2131361879;
			
			// aapt resource value: 0x7f0b0058
			public const int design_bottom_sheet_modal_peek_height = 2131361880;
			
			// aapt resource value: 0x7f0b0059
			public const int design_fab_border_width = 2131361881;
			
			// aapt resource value: 0x7f0b005a
			public const int design_fab_elevation = 2131361882;
			
			// aapt resource value: 0x7f0b005b
			public const int design_fab_image_size = 2131361883;
			
			// aapt resource value: 0x7f0b005c
			public const int design_fab_size_mini = 2131361884;
			
			// aapt resource value: 0x7f0b005d
			public const int design_fab_size_normal = 2131361885;
			
			// aapt resource value: 0x7f0b005e
			public const int design_fab_translation_z_pressed = 2131361886;
			
			// aapt resource value: 0x7f0b005f
			public const int design_navigation_elevation = 2131361887;
			
			// aapt resource value: 0x7f0b0060
			public const int design_navigation_icon_padding = 2131361888;
			
			// aapt resource value: 0x7f0b0061
			public const int design_navigation_icon_size = 2131361889;
			
			// aapt resource value: 0x7f0b004e
			public const int design_navigation_max_width = 2131361870;
			
			// aapt resource value: 0x7f0b0062
			public const int design_navigation_padding_bottom = 2131361890;
			
			// aapt resource value: 0x7f0b0063
			public const int design_navigation_separator_vertical_padding = 2131361891;
			
			// aapt resource value: 0x7f0b004f
			public const int design_snackbar_action_inline_max_width = 2131361871;
			
			// aapt resource value: 0x7f0b0050
			public const int design_snackbar_background_corner_radius = 2131361872;
			
			// aapt resource value: 0x7f0b0064
			public const int design_snackbar_elevation = 2131361892;
			
			// aapt resource value: 0x7f0b0051
			public const int design_snackbar_extra_spacing_horizontal = 2131361873;
			
			// aapt resource value: 0x7f0b0052
			public const int design_snackbar_max_width = 2131361874;
			
			// aapt resource value: 0x7f0b0053
			public const int design_snackbar_min_width = 2131361875;
			
			// aapt resource value: 0x7f0b0065
			public const int design_snackbar_padding_horizontal = 2131361893;
			
			// aapt resource value: 0x7f0b0066
			public const int design_snackbar_padding_vertical = 2131361894;
			
			// aapt resource value: 0x7f0b0054
			public const int design_snackbar_padding_vertical_2lines = 2131361876;
			
			// aapt resource value: 0x7f0b0067
			public const int design_snackbar_text_size = 2131361895;
			
			// aapt resource value: 0x7f0b0068
			public const int design_tab_max_width = 2131361896;
			
			// aapt resource value: 0x7f0b0055
			public const int design_tab_scrollable_min_width = 2131361877;
			
			// aapt resource value: 0x7f0b0069
			public const int design_tab_text_size = 2131361897;
			
			// aapt resource value: 0x7f0b006a
			public const int design_tab_text_size_2line = 2131361898;
			
			// aapt resource value: 0x7f0b0046
			public const int disabled_alpha_material_dark = 2131361862;
			
			// aapt resource value: 0x7f0b0047
			public const int disabled_alpha_material_light = 2131361863;
			
			// aapt resource value: 0x7f0b0072
			public const int first_day_margin = 2131361906;
			
			// aapt resource value: 0x7f0b0048
			public const int highlight_alpha_material_colored = 2131361864;
			
			// aapt resource value: 0x7f0b0049
			public const int highlight_alpha_material_dark = 2131361865;
			
			// aapt resource value: 0x7f0b004a
			public const int highlight_alpha_material_light = 2131361866;
			
			// aapt resource value: 0x7f0b0000
			public const int item_touch_helper_max_drag_scroll_per_frame = 2131361792;
			
			// aapt resource value: 0x7f0b0001
			public const int item_touch_helper_swipe_escape_max_velocity = 2131361793;
			
			// aapt resource value: 0x7f0b0002
			public const int item_touch_helper_swipe_escape_velocity = 2131361794;
			
			// aapt resource value: 0x7f0b0078
			public const int list_padding = 2131361912;
			
			// aapt resource value: 0x7f0b007e
			public const int main_section_button_margins = 2131361918;
			
			// aapt resource value: 0x7f0b007f
			public const int main_section_button_padding = 2131361919;
			
			// aapt resource value: 0x7f0b007d
			public const int main_section_button_size = 2131361917;
			
			// aapt resource value: 0x7f0b0080
			public const int main_section_title_size = 2131361920;
			
			// aapt resource value: 0x7f0b0083
			public const int main_subection_button_padding = 2131361923;
			
			// aapt resource value: 0x7f0b0081
			public const int main_subection_button_size = 2131361921;
			
			// aapt resource value: 0x7f0b0084
			public const int main_subection_vertical_padding = 2131361924;
			
			// aapt resource value: 0x7f0b0082
			public const int main_subsection_title_size = 2131361922;
			
			// aapt resource value: 0x7f0b0075
			public const int min_cell_height = 2131361909;
			
			// aapt resource value: 0x7f0b0076
			public const int min_cell_width = 2131361910;
			
			// aapt resource value: 0x7f0b004b
			public const int notification_large_icon_height = 2131361867;
			
			// aapt resource value: 0x7f0b004c
			public const int notification_large_icon_width = 2131361868;
			
			// aapt resource value: 0x7f0b004d
			public const int notification_subtext_size = 2131361869;
			
			// aapt resource value: 0x7f0b007a
			public const int quick_return_bar_height = 2131361914;
			
			// aapt resource value: 0x7f0b0079
			public const int shadow_width = 2131361913;
			
			// aapt resource value: 0x7f0b0077
			public const int slidingmenu_offset = 2131361911;
			
			// aapt resource value: 0x7f0b0074
			public const int text_height_width = 2131361908;
			
			// aapt resource value: 0x7f0b007c
			public const int toolbar_nav_padding = 2131361916;
			
			// aapt resource value: 0x7f0b007b
			public const int toolbar_nav_width = 2131361915;
			
			static Dimension() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Dimension() {
			}
		}
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f020000
			public const int abc_ab_share_pack_mtrl_alpha = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int abc_action_bar_item_background_material = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int abc_btn_borderless_material = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int abc_btn_check_material = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int abc_btn_check_to_on_mtrl_000 = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int abc_btn_check_to_on_mtrl_015 = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int abc_btn_colored_material = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int abc_btn_default_mtrl_shape = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int abc_btn_radio_material = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int abc_btn_radio_to_on_mtrl_000 = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public const int abc_btn_radio_to_on_mtrl_015 = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public const int abc_btn_rating_star_off_mtrl_alpha = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public const int abc_btn_rating_star_on_mtrl_alpha = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public const int abc_btn_switch_to_on_mtrl_00001 = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public const int abc_btn_switch_to_on_mtrl_00012 = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public const int abc_cab_background_internal_bg = 2130837519;
			
			// aapt resource value: 0x7f020010
			public const int abc_cab_background_top_material = 2130837520;
			
			// aapt resource value: 0x7f020011
			public const int abc_cab_background_top_mtrl_alpha = 2130837521;
			
			// aapt resource value: 0x7f020012
			public const int abc_control_background_material = 2130837522;
			
			// aapt resource value: 0x7f020013
			public const int abc_dialog_material_background_dark = 2130837523;
			
			// aapt resource value: 0x7f020014
			public const int abc_dialog_material_background_light = 2130837524;
			
			// aapt resource value: 0x7f020015
			public const int abc_edit_text_material = 2130837525;
			
			// aapt resource value: 0x7f020016
			public const int abc_ic_ab_back_mtrl_am_alpha = 2130837526;
			
			// aapt resource value: 0x7f020017
			public const int abc_ic_clear_mtrl_alpha = 2130837527;
			
			// aapt resource value: 0x7f020018
			public const int abc_ic_commit_search_api_mtrl_alpha = 2130837528;
			
			// aapt resource value: 0x7f020019
			public const int abc_ic_go_search_api_mtrl_alpha = 2130837529;
			
			// aapt resource value: 0x7f02001a
			public const int abc_ic_menu_copy_mtrl_am_alpha = 2130837530;
			
			// aapt resource value: 0x7f02001b
			public const int abc_ic_menu_cut_mtrl_alpha = 2130837531;
			
			// aapt resource value: 0x7f02001c
			public const int abc_ic_menu_moreoverflow_mtrl_alpha = 2130837532;
			
			// aapt resource value: 0x7f02001d
			public const int abc_ic_menu_paste_mtrl_am_alpha = 2130837533;
			
			// aapt resource value: 0x7f02001e
			public const int abc_ic_menu_selectall_mtrl_alpha = 2130837534;
			
			// aapt resource value: 0x7f02001f
			public const int abc_ic_menu_share_mtrl_alpha = 2130837535;
			
			// aapt resource value: 0x7f020020
			public const int abc_ic_search_api_mtrl_alpha = 2130837536;
			
			// aapt resource value: 0x7f020021
			public const int abc_ic_star_black_16dp = 2130837537;
			
			// aapt resource value: 0x7f020022
			public const int abc_ic_star_black_36dp = 2130837538;
			
			// aapt resource value: 0x7f020023
			public const int abc_ic_star_half_black_16dp = 2130837539;
			
			// aapt resource value: 0x7f020024
			public const int abc_ic_star_half_black_36dp = 2130837540;
			
			// aapt resource value: 0x7f020025
			public const int abc_ic_voice_search_api_mtrl_alpha = 2130837541;
			
			// aapt resource value: 0x7f020026
			public const int abc_item_background_holo_dark = 2130837542;
			
			// aapt resource value: 0x7f020027
			public const int abc_item_background_holo_light = 2130837543;
			
			// aapt resource value: 0x7f020028
			public const int abc_list_divider_mtrl_alpha = 2130837544;
			
			// aapt resource value: 0x7f020029
			public const int abc_list_focused_holo = 2130837545;
			
			// aapt resource value: 0x7f02002a
			public const int abc_list_longpressed_holo = 2130837546;
			
			// aapt resource value: 0x7f02002b
			public const int abc_list_pressed_holo_dark = 2130837547;
			
			// aapt resource value: 0x7f02002c
			public const int abc_list_pressed_holo_light = 2130837548;
			
			// aapt resource value: 0x7f02002d
			public const int abc_list_selector_background_transition_holo_dark = 2130837549;
			
			// aapt resource value: 0x7f02002e
			public const int abc_list_selector_background_transition_holo_light = 2130837550;
			
			// aapt resource value: 0x7f02002f
			public const int abc_list_selector_disabled_holo_dark = 2130837551;
			
			// aapt resource value: 0x7f020030
			public const int abc_list_selector_disabled_holo_light = 2130837552;
			
			// aapt resource value: 0x7f020031
			public const int abc_list_selector_holo_dark = 2130837553;
			
			// aapt resource value: 0x7f020032
			public const int abc_list_selector_holo_light = 2130837554;
			
			// aapt resource value: 0x7f020033
			public const int abc_menu_hardkey_panel_mtrl_mult = 2130837555;
			
			// aapt resource value: 0x7f020034
			public const int abc_popup_background_mtrl_mult = 2130837556;
			
			// aapt resource value: 0x7f020035
			public const int abc_ratingbar_full_material = 2130837557;
			
			// aapt resource value: 0x7f020036
			public const int abc_ratingbar_indicator_material = 2130837558;
			
			// aapt resource value: 0x7f020037
			public const int abc_ratingbar_small_material = 2130837559;
			
			// aapt resource value: 0x7f020038
			public const int abc_scrubber_control_off_mtrl_alpha = 2130837560;
			
			// aapt resource value: 0x7f020039
			public const int abc_scrubber_control_to_pressed_mtrl_000 = 2130837561;
			
			// aapt resource value: 0x7f02003a
			public const int abc_scrubber_control_to_pressed_mtrl_005 = 2130837562;
			
			// aapt resource value: 0x7f02003b
			public const int abc_scrubber_primary_mtrl_alpha = 2130837563;
			
			// aapt resource value: 0x7f02003c
			public const int abc_scrubber_track_mtrl_alpha = 2130837564;
			
			// aapt resource value: 0x7f02003d
			public const int abc_seekbar_thumb_material = 2130837565;
			
			// aapt resource value: 0x7f02003e
			public const int abc_seekbar_track_material = 2130837566;
			
			// aapt resource value: 0x7f02003f
			public const int abc_spinner_mtrl_am_alpha = 2130837567;
			
			// aapt resource value: 0x7f020040
			public const int abc_spinner_textfield_background_material = 2130837568;
			
			// aapt resource value: 0x7f020041
			public const int abc_switch_thumb_material = 2130837569;
			
			// aapt resource value: 0x7f020042
			public const int abc_switch_track_mtrl_alpha = 2130837570;
			
			// aapt resource value: 0x7f020043
			public const int abc_tab_indicator_material = 2130837571;
			
			// aapt resource value: 0x7f020044
			public const int abc_tab_indicator_mtrl_alpha = 2130837572;
			
			// aapt resource value: 0x7f020045
			public const int abc_text_cursor_material = 2130837573;
			
			// aapt resource value: 0x7f020046
			public const int abc_textfield_activated_mtrl_alpha = 2130837574;
			
			// aapt resource value: 0x7f020047
			public const int abc_textfield_default_mtrl_alpha = 2130837575;
			
			// aapt resource value: 0x7f020048
			public const int abc_textfield_search_activated_mtrl_alpha = 2130837576;
			
			// aapt resource value: 0x7f020049
			public const int abc_textfield_search_default_mtrl_alpha = 2130837577;
			
			// aapt resource value: 0x7f02004a
			public const int abc_textfield_search_material = 2130837578;
			
			// aapt resource value: 0x7f02004b
			public const int action_menu = 2130837579;
			
			// aapt resource value: 0x7f02004c
			public const int action_other = 2130837580;
			
			// aapt resource value: 0x7f02004d
			public const int action_search = 2130837581;
			
			// aapt resource value: 0x7f02004e
			public const int actual_bets = 2130837582;
			
			// aapt resource value: 0x7f02004f
			public const int add_bet_selector = 2130837583;
			
			// aapt resource value: 0x7f020050
			public const int addtime_ico = 2130837584;
			
			// aapt resource value: 0x7f020051
			public const int apptheme_progress_bg_holo_light = 2130837585;
			
			// aapt resource value: 0x7f020052
			public const int apptheme_progress_horizontal_holo_light = 2130837586;
			
			// aapt resource value: 0x7f020053
			public const int apptheme_progress_indeterminate_horizontal_holo_light = 2130837587;
			
			// aapt resource value: 0x7f020054
			public const int apptheme_progress_primary_holo_light = 2130837588;
			
			// aapt resource value: 0x7f020055
			public const int apptheme_progress_secondary_holo_light = 2130837589;
			
			// aapt resource value: 0x7f020056
			public const int apptheme_progressbar_indeterminate_holo1 = 2130837590;
			
			// aapt resource value: 0x7f020057
			public const int apptheme_progressbar_indeterminate_holo2 = 2130837591;
			
			// aapt resource value: 0x7f020058
			public const int apptheme_progressbar_indeterminate_holo3 = 2130837592;
			
			// aapt resource value: 0x7f020059
			public const int apptheme_progressbar_indeterminate_holo4 = 2130837593;
			
			// aapt resource value: 0x7f02005a
			public const int apptheme_progressbar_indeterminate_holo5 = 2130837594;
			
			// aapt resource value: 0x7f02005b
			public const int back_button = 2130837595;
			
			// aapt resource value: 0x7f02005c
			public const int badge_circle = 2130837596;
			
			// aapt resource value: 0x7f02005d
			public const int badge_rect = 2130837597;
			
			// aapt resource value: 0x7f02005e
			public const int bets = 2130837598;
			
			// aapt resource value: 0x7f02005f
			public const int bets_child_separator = 2130837599;
			
			// aapt resource value: 0x7f020060
			public const int bg_main_menu_button = 2130837600;
			
			// aapt resource value: 0x7f020061
			public const int bid = 2130837601;
			
			// aapt resource value: 0x7f020062
			public const int blue_button = 2130837602;
			
			// aapt resource value: 0x7f020063
			public const int blue_button_no_border = 2130837603;
			
			// aapt resource value: 0x7f020064
			public const int blue_stroke_white_bg = 2130837604;
			
			// aapt resource value: 0x7f020065
			public const int border = 2130837605;
			
			// aapt resource value: 0x7f020066
			public const int bottom_dashes = 2130837606;
			
			// aapt resource value: 0x7f020067
			public const int bottom_stroke = 2130837607;
			
			// aapt resource value: 0x7f020068
			public const int btn_background = 2130837608;
			
			// aapt resource value: 0x7f020069
			public const int btn_next_news = 2130837609;
			
			// aapt resource value: 0x7f02006a
			public const int btn_next_news_click = 2130837610;
			
			// aapt resource value: 0x7f02006b
			public const int btn_next_news_disable = 2130837611;
			
			// aapt resource value: 0x7f02006c
			public const int btn_prev_news = 2130837612;
			
			// aapt resource value: 0x7f02006d
			public const int btn_prev_news_click = 2130837613;
			
			// aapt resource value: 0x7f02006e
			public const int btn_prev_news_disable = 2130837614;
			
			// aapt resource value: 0x7f02006f
			public const int button = 2130837615;
			
			// aapt resource value: 0x7f020070
			public const int buttons = 2130837616;
			
			// aapt resource value: 0x7f020071
			public const int calculated_bets = 2130837617;
			
			// aapt resource value: 0x7f020072
			public const int calendar_bg_selector = 2130837618;
			
			// aapt resource value: 0x7f020073
			public const int checkbox_checked = 2130837619;
			
			// aapt resource value: 0x7f020074
			public const int checkbox_checked_blk = 2130837620;
			
			// aapt resource value: 0x7f020075
			public const int checkbox_checked_top = 2130837621;
			
			// aapt resource value: 0x7f020076
			public const int checkbox_unchecked = 2130837622;
			
			// aapt resource value: 0x7f020077
			public const int checkbox_unchecked_blk = 2130837623;
			
			// aapt resource value: 0x7f020078
			public const int checkbox_unchecked_top = 2130837624;
			
			// aapt resource value: 0x7f020079
			public const int common_full_open_on_phone = 2130837625;
			
			// aapt resource value: 0x7f02007a
			public const int common_google_signin_btn_icon_dark = 2130837626;
			
			// aapt resource value: 0x7f02007b
			public const int common_google_signin_btn_icon_dark_disabled = 2130837627;
			
			// aapt resource value: 0x7f02007c
			public const int common_google_signin_btn_icon_dark_focused = 2130837628;
			
			// aapt resource value: 0x7f02007d
			public const int common_google_signin_btn_icon_dark_normal = 2130837629;
			
			// aapt resource value: 0x7f02007e
			public const int common_google_signin_btn_icon_dark_pressed = 2130837630;
			
			// aapt resource value: 0x7f02007f
			public const int common_google_signin_btn_icon_light = 2130837631;
			
			// aapt resource value: 0x7f020080
			public const int common_google_signin_btn_icon_light_disabled = 2130837632;
			
			// aapt resource value: 0x7f020081
			public const int common_google_signin_btn_icon_light_focused = 2130837633;
			
			// aapt resource value: 0x7f020082
			public const int common_google_signin_btn_icon_light_normal = 2130837634;
			
			// aapt resource value: 0x7f020083
			public const int common_google_signin_btn_icon_light_pressed = 2130837635;
			
			// aapt resource value: 0x7f020084
			public const int common_google_signin_btn_text_dark = 2130837636;
			
			// aapt resource value: 0x7f020085
			public const int common_google_signin_btn_text_dark_disabled = 2130837637;
			
			// aapt resource value: 0x7f020086
			public const int common_google_signin_btn_text_dark_focused = 2130837638;
			
			// aapt resource value: 0x7f020087
			public const int common_google_signin_btn_text_dark_normal = 2130837639;
			
			// aapt resource value: 0x7f020088
			public const int common_google_signin_btn_text_dark_pressed = 2130837640;
			
			// aapt resource value: 0x7f020089
			public const int common_google_signin_btn_text_light = 2130837641;
			
			// aapt resource value: 0x7f02008a
			public const int common_google_signin_btn_text_light_disabled = 2130837642;
			
			// aapt resource value: 0x7f02008b
			public const int common_google_signin_btn_text_light_focused = 2130837643;
			
			// aapt resource value: 0x7f02008c
			public const int common_google_signin_btn_text_light_normal = 2130837644;
			
			// aapt resource value: 0x7f02008d
			public const int common_google_signin_btn_text_light_pressed = 2130837645;
			
			// aapt resource value: 0x7f02008e
			public const int common_ic_googleplayservices = 2130837646;
			
			// aapt resource value: 0x7f02008f
			public const int common_plus_signin_btn_icon_dark = 2130837647;
			
			// aapt resource value: 0x7f020090
			public const int common_plus_signin_btn_icon_dark_disabled = 2130837648;
			
			// aapt resource value: 0x7f020091
			public const int common_plus_signin_btn_icon_dark_focused = 2130837649;
			
			// aapt resource value: 0x7f020092
			public const int common_plus_signin_btn_icon_dark_normal = 2130837650;
			
			// aapt resource value: 0x7f020093
			public const int common_plus_signin_btn_icon_dark_pressed = 2130837651;
			
			// aapt resource value: 0x7f020094
			public const int common_plus_signin_btn_icon_light = 2130837652;
			
			// aapt resource value: 0x7f020095
			public const int common_plus_signin_btn_icon_light_disabled = 2130837653;
			
			// aapt resource value: 0x7f020096
			public const int common_plus_signin_btn_icon_light_focused = 2130837654;
			
			// aapt resource value: 0x7f020097
			public const int common_plus_signin_btn_icon_light_normal = 2130837655;
			
			// aapt resource value: 0x7f020098
			public const int common_plus_signin_btn_icon_light_pressed = 2130837656;
			
			// aapt resource value: 0x7f020099
			public const int common_plus_signin_btn_text_dark = 2130837657;
			
			// aapt resource value: 0x7f02009a
			public const int common_plus_signin_btn_text_dark_disabled = 2130837658;
			
			// aapt resource value: 0x7f02009b
			public const int common_plus_signin_btn_text_dark_focused = 2130837659;
			
			// aapt resource value: 0x7f02009c
			public const int common_plus_signin_btn_text_dark_normal = 2130837660;
			
			// aapt resource value: 0x7f02009d
			public const int common_plus_signin_btn_text_dark_pressed = 2130837661;
			
			// aapt resource value: 0x7f02009e
			public const int common_plus_signin_btn_text_light = 2130837662;
			
			// aapt resource value: 0x7f02009f
			public const int common_plus_signin_btn_text_light_disabled = 2130837663;
			
			// aapt resource value: 0x7f0200a0
			public const int common_plus_signin_btn_text_light_focused = 2130837664;
			
			// aapt resource value: 0x7f0200a1
			public const int common_plus_signin_btn_text_light_normal = 2130837665;
			
			// aapt resource value: 0x7f0200a2
			public const int common_plus_signin_btn_text_light_pressed = 2130837666;
			
			// aapt resource value: 0x7f0200a3
			public const int custom_checkbox = 2130837667;
			
			// aapt resource value: 0x7f0200a4
			public const int custom_checkbox_centered = 2130837668;
			
			// aapt resource value: 0x7f0200a5
			public const int custom_checkbox_centered_black = 2130837669;
			
			// aapt resource value: 0x7f0200a6
			public const int date_button = 2130837670;
			
			// aapt resource value: 0x7f0200a7
			public const int date_button_text = 2130837671;
			
			// aapt resource value: 0x7f0200a8
			public const int default_sport_ico = 2130837672;
			
			// aapt resource value: 0x7f0200a9
			public const int default_sport_ico_large = 2130837673;
			
			// aapt resource value: 0x7f0200aa
			public const int design_fab_background = 2130837674;
			
			// aapt resource value: 0x7f0200ab
			public const int design_snackbar_background = 2130837675;
			
			// aapt resource value: 0x7f0200ac
			public const int down_arr = 2130837676;
			
			// aapt resource value: 0x7f0200ad
			public const int down_arr_sized = 2130837677;
			
			// aapt resource value: 0x7f0200ae
			public const int drawer_shadow_dark = 2130837678;
			
			// aapt resource value: 0x7f0200af
			public const int drawer_shadow_light = 2130837679;
			
			// aapt resource value: 0x7f0200b0
			public const int empty_divider = 2130837680;
			
			// aapt resource value: 0x7f0200b1
			public const int even_clickable_row = 2130837681;
			
			// aapt resource value: 0x7f0200b2
			public const int event_data_red_selector = 2130837682;
			
			// aapt resource value: 0x7f0200b3
			public const int event_data_selector = 2130837683;
			
			// aapt resource value: 0x7f0200b4
			public const int event_title_selector = 2130837684;
			
			// aapt resource value: 0x7f0200b5
			public const int exit_app = 2130837685;
			
			// aapt resource value: 0x7f0200b6
			public const int exit_menu = 2130837686;
			
			// aapt resource value: 0x7f0200b7
			public const int fast_bet_ico = 2130837687;
			
			// aapt resource value: 0x7f0200b8
			public const int fast_bet_ico_inactive = 2130837688;
			
			// aapt resource value: 0x7f0200b9
			public const int fin_actions = 2130837689;
			
			// aapt resource value: 0x7f0200ba
			public const int first_scr_bets = 2130837690;
			
			// aapt resource value: 0x7f0200bb
			public const int first_scr_calendar = 2130837691;
			
			// aapt resource value: 0x7f0200bc
			public const int first_scr_help = 2130837692;
			
			// aapt resource value: 0x7f0200bd
			public const int first_scr_live_bets = 2130837693;
			
			// aapt resource value: 0x7f0200be
			public const int first_scr_live_calendar = 2130837694;
			
			// aapt resource value: 0x7f0200bf
			public const int first_scr_live_result = 2130837695;
			
			// aapt resource value: 0x7f0200c0
			public const int first_scr_news = 2130837696;
			
			// aapt resource value: 0x7f0200c1
			public const int first_scr_result = 2130837697;
			
			// aapt resource value: 0x7f0200c2
			public const int first_scr_results = 2130837698;
			
			// aapt resource value: 0x7f0200c3
			public const int first_scr_settings = 2130837699;
			
			// aapt resource value: 0x7f0200c4
			public const int first_scr_toto = 2130837700;
			
			// aapt resource value: 0x7f0200c5
			public const int group_indicator = 2130837701;
			
			// aapt resource value: 0x7f0200c6
			public const int head_ptrn = 2130837702;
			
			// aapt resource value: 0x7f0200c7
			public const int ic_action_cancel = 2130837703;
			
			// aapt resource value: 0x7f0200c8
			public const int ic_action_collapse = 2130837704;
			
			// aapt resource value: 0x7f0200c9
			public const int ic_action_discard = 2130837705;
			
			// aapt resource value: 0x7f0200ca
			public const int ic_action_email = 2130837706;
			
			// aapt resource value: 0x7f0200cb
			public const int ic_action_event = 2130837707;
			
			// aapt resource value: 0x7f0200cc
			public const int ic_action_expand = 2130837708;
			
			// aapt resource value: 0x7f0200cd
			public const int ic_action_filter = 2130837709;
			
			// aapt resource value: 0x7f0200ce
			public const int ic_action_filter_disabled = 2130837710;
			
			// aapt resource value: 0x7f0200cf
			public const int ic_action_flash_off = 2130837711;
			
			// aapt resource value: 0x7f0200d0
			public const int ic_action_flash_on = 2130837712;
			
			// aapt resource value: 0x7f0200d1
			public const int ic_action_important = 2130837713;
			
			// aapt resource value: 0x7f0200d2
			public const int ic_action_new = 2130837714;
			
			// aapt resource value: 0x7f0200d3
			public const int ic_action_overflow = 2130837715;
			
			// aapt resource value: 0x7f0200d4
			public const int ic_action_person = 2130837716;
			
			// aapt resource value: 0x7f0200d5
			public const int ic_action_refresh = 2130837717;
			
			// aapt resource value: 0x7f0200d6
			public const int ic_action_remove = 2130837718;
			
			// aapt resource value: 0x7f0200d7
			public const int ic_action_save = 2130837719;
			
			// aapt resource value: 0x7f0200d8
			public const int ic_action_select_all = 2130837720;
			
			// aapt resource value: 0x7f0200d9
			public const int ic_action_settings = 2130837721;
			
			// aapt resource value: 0x7f0200da
			public const int ic_action_warning = 2130837722;
			
			// aapt resource value: 0x7f0200db
			public const int ic_drawer = 2130837723;
			
			// aapt resource value: 0x7f0200dc
			public const int ico_cart_btn = 2130837724;
			
			// aapt resource value: 0x7f0200dd
			public const int ico_live_cart_btn = 2130837725;
			
			// aapt resource value: 0x7f0200de
			public const int ico_profile_btn = 2130837726;
			
			// aapt resource value: 0x7f0200df
			public const int ico_sport_white_1 = 2130837727;
			
			// aapt resource value: 0x7f0200e0
			public const int ico_sport_white_10 = 2130837728;
			
			// aapt resource value: 0x7f0200e1
			public const int ico_sport_white_11 = 2130837729;
			
			// aapt resource value: 0x7f0200e2
			public const int ico_sport_white_12 = 2130837730;
			
			// aapt resource value: 0x7f0200e3
			public const int ico_sport_white_13 = 2130837731;
			
			// aapt resource value: 0x7f0200e4
			public const int ico_sport_white_14 = 2130837732;
			
			// aapt resource value: 0x7f0200e5
			public const int ico_sport_white_15 = 2130837733;
			
			// aapt resource value: 0x7f0200e6
			public const int ico_sport_white_16 = 2130837734;
			
			// aapt resource value: 0x7f0200e7
			public const int ico_sport_white_17 = 2130837735;
			
			// aapt resource value: 0x7f0200e8
			public const int ico_sport_white_18 = 2130837736;
			
			// aapt resource value: 0x7f0200e9
			public const int ico_sport_white_19 = 2130837737;
			
			// aapt resource value: 0x7f0200ea
			public const int ico_sport_white_2 = 2130837738;
			
			// aapt resource value: 0x7f0200eb
			public const int ico_sport_white_20 = 2130837739;
			
			// aapt resource value: 0x7f0200ec
			public const int ico_sport_white_21 = 2130837740;
			
			// aapt resource value: 0x7f0200ed
			public const int ico_sport_white_23 = 2130837741;
			
			// aapt resource value: 0x7f0200ee
			public const int ico_sport_white_24 = 2130837742;
			
			// aapt resource value: 0x7f0200ef
			public const int ico_sport_white_26 = 2130837743;
			
			// aapt resource value: 0x7f0200f0
			public const int ico_sport_white_3 = 2130837744;
			
			// aapt resource value: 0x7f0200f1
			public const int ico_sport_white_34 = 2130837745;
			
			// aapt resource value: 0x7f0200f2
			public const int ico_sport_white_35 = 2130837746;
			
			// aapt resource value: 0x7f0200f3
			public const int ico_sport_white_36 = 2130837747;
			
			// aapt resource value: 0x7f0200f4
			public const int ico_sport_white_37 = 2130837748;
			
			// aapt resource value: 0x7f0200f5
			public const int ico_sport_white_38 = 2130837749;
			
			// aapt resource value: 0x7f0200f6
			public const int ico_sport_white_39 = 2130837750;
			
			// aapt resource value: 0x7f0200f7
			public const int ico_sport_white_4 = 2130837751;
			
			// aapt resource value: 0x7f0200f8
			public const int ico_sport_white_40 = 2130837752;
			
			// aapt resource value: 0x7f0200f9
			public const int ico_sport_white_41 = 2130837753;
			
			// aapt resource value: 0x7f0200fa
			public const int ico_sport_white_42 = 2130837754;
			
			// aapt resource value: 0x7f0200fb
			public const int ico_sport_white_43 = 2130837755;
			
			// aapt resource value: 0x7f0200fc
			public const int ico_sport_white_44 = 2130837756;
			
			// aapt resource value: 0x7f0200fd
			public const int ico_sport_white_45 = 2130837757;
			
			// aapt resource value: 0x7f0200fe
			public const int ico_sport_white_46 = 2130837758;
			
			// aapt resource value: 0x7f0200ff
			public const int ico_sport_white_47 = 2130837759;
			
			// aapt resource value: 0x7f020100
			public const int ico_sport_white_48 = 2130837760;
			
			// aapt resource value: 0x7f020101
			public const int ico_sport_white_49 = 2130837761;
			
			// aapt resource value: 0x7f020102
			public const int ico_sport_white_5 = 2130837762;
			
			// aapt resource value: 0x7f020103
			public const int ico_sport_white_50 = 2130837763;
			
			// aapt resource value: 0x7f020104
			public const int ico_sport_white_51 = 2130837764;
			
			// aapt resource value: 0x7f020105
			public const int ico_sport_white_52 = 2130837765;
			
			// aapt resource value: 0x7f020106
			public const int ico_sport_white_53 = 2130837766;
			
			// aapt resource value: 0x7f020107
			public const int ico_sport_white_54 = 2130837767;
			
			// aapt resource value: 0x7f020108
			public const int ico_sport_white_55 = 2130837768;
			
			// aapt resource value: 0x7f020109
			public const int ico_sport_white_56 = 2130837769;
			
			// aapt resource value: 0x7f02010a
			public const int ico_sport_white_57 = 2130837770;
			
			// aapt resource value: 0x7f02010b
			public const int ico_sport_white_58 = 2130837771;
			
			// aapt resource value: 0x7f02010c
			public const int ico_sport_white_59 = 2130837772;
			
			// aapt resource value: 0x7f02010d
			public const int ico_sport_white_6 = 2130837773;
			
			// aapt resource value: 0x7f02010e
			public const int ico_sport_white_60 = 2130837774;
			
			// aapt resource value: 0x7f02010f
			public const int ico_sport_white_61 = 2130837775;
			
			// aapt resource value: 0x7f020110
			public const int ico_sport_white_62 = 2130837776;
			
			// aapt resource value: 0x7f020111
			public const int ico_sport_white_63 = 2130837777;
			
			// aapt resource value: 0x7f020112
			public const int ico_sport_white_65 = 2130837778;
			
			// aapt resource value: 0x7f020113
			public const int ico_sport_white_66 = 2130837779;
			
			// aapt resource value: 0x7f020114
			public const int ico_sport_white_67 = 2130837780;
			
			// aapt resource value: 0x7f020115
			public const int ico_sport_white_68 = 2130837781;
			
			// aapt resource value: 0x7f020116
			public const int ico_sport_white_69 = 2130837782;
			
			// aapt resource value: 0x7f020117
			public const int ico_sport_white_7 = 2130837783;
			
			// aapt resource value: 0x7f020118
			public const int ico_sport_white_70 = 2130837784;
			
			// aapt resource value: 0x7f020119
			public const int ico_sport_white_71 = 2130837785;
			
			// aapt resource value: 0x7f02011a
			public const int ico_sport_white_72 = 2130837786;
			
			// aapt resource value: 0x7f02011b
			public const int ico_sport_white_73 = 2130837787;
			
			// aapt resource value: 0x7f02011c
			public const int ico_sport_white_74 = 2130837788;
			
			// aapt resource value: 0x7f02011d
			public const int ico_sport_white_75 = 2130837789;
			
			// aapt resource value: 0x7f02011e
			public const int ico_sport_white_8 = 2130837790;
			
			// aapt resource value: 0x7f02011f
			public const int ico_sport_white_9 = 2130837791;
			
			// aapt resource value: 0x7f020120
			public const int items_count = 2130837792;
			
			// aapt resource value: 0x7f020121
			public const int launcher_logo_beltetra = 2130837793;
			
			// aapt resource value: 0x7f020122
			public const int left_dashes = 2130837794;
			
			// aapt resource value: 0x7f020123
			public const int left_stroke = 2130837795;
			
			// aapt resource value: 0x7f020124
			public const int lightblue_stroke = 2130837796;
			
			// aapt resource value: 0x7f020125
			public const int list_arrow = 2130837797;
			
			// aapt resource value: 0x7f020126
			public const int list_selector = 2130837798;
			
			// aapt resource value: 0x7f020127
			public const int list_view_dashes = 2130837799;
			
			// aapt resource value: 0x7f020128
			public const int live_bets = 2130837800;
			
			// aapt resource value: 0x7f020129
			public const int live_calendar = 2130837801;
			
			// aapt resource value: 0x7f02012a
			public const int live_cart = 2130837802;
			
			// aapt resource value: 0x7f02012b
			public const int live_help = 2130837803;
			
			// aapt resource value: 0x7f02012c
			public const int live_results = 2130837804;
			
			// aapt resource value: 0x7f02012d
			public const int live_scores_text_selector = 2130837805;
			
			// aapt resource value: 0x7f02012e
			public const int loss_bet_bg = 2130837806;
			
			// aapt resource value: 0x7f02012f
			public const int main_badge = 2130837807;
			
			// aapt resource value: 0x7f020130
			public const int main_button = 2130837808;
			
			// aapt resource value: 0x7f020131
			public const int main_live_badge = 2130837809;
			
			// aapt resource value: 0x7f020132
			public const int main_news_button = 2130837810;
			
			// aapt resource value: 0x7f020133
			public const int main_next_news_button = 2130837811;
			
			// aapt resource value: 0x7f020134
			public const int main_prev_news_button = 2130837812;
			
			// aapt resource value: 0x7f020135
			public const int main_sub_button = 2130837813;
			
			// aapt resource value: 0x7f020151
			public const int notification_template_icon_bg = 2130837841;
			
			// aapt resource value: 0x7f020136
			public const int odd_clickable_row = 2130837814;
			
			// aapt resource value: 0x7f020137
			public const int profile_menu = 2130837815;
			
			// aapt resource value: 0x7f020138
			public const int results = 2130837816;
			
			// aapt resource value: 0x7f020139
			public const int selector = 2130837817;
			
			// aapt resource value: 0x7f02013a
			public const int settings = 2130837818;
			
			// aapt resource value: 0x7f02013b
			public const int shadow = 2130837819;
			
			// aapt resource value: 0x7f02013c
			public const int shadow_inverted = 2130837820;
			
			// aapt resource value: 0x7f02013d
			public const int stat_icon = 2130837821;
			
			// aapt resource value: 0x7f02013e
			public const int stats = 2130837822;
			
			// aapt resource value: 0x7f02013f
			public const int tab_background_select = 2130837823;
			
			// aapt resource value: 0x7f020140
			public const int text_selector = 2130837824;
			
			// aapt resource value: 0x7f020141
			public const int tiled_background = 2130837825;
			
			// aapt resource value: 0x7f020142
			public const int top_collapseall_ico = 2130837826;
			
			// aapt resource value: 0x7f020143
			public const int top_dashes = 2130837827;
			
			// aapt resource value: 0x7f020144
			public const int top_expandall_ico = 2130837828;
			
			// aapt resource value: 0x7f020145
			public const int top_filter_ico = 2130837829;
			
			// aapt resource value: 0x7f020146
			public const int top_filter_ico_inactive = 2130837830;
			
			// aapt resource value: 0x7f020147
			public const int top_menu_lng_en = 2130837831;
			
			// aapt resource value: 0x7f020148
			public const int top_menu_lng_mk = 2130837832;
			
			// aapt resource value: 0x7f020149
			public const int top_menu_lng_ru = 2130837833;
			
			// aapt resource value: 0x7f02014a
			public const int top_refresh_ico = 2130837834;
			
			// aapt resource value: 0x7f02014b
			public const int top_thin_stroke = 2130837835;
			
			// aapt resource value: 0x7f02014c
			public const int top_verticaldots_ico = 2130837836;
			
			// aapt resource value: 0x7f02014d
			public const int up_arr = 2130837837;
			
			// aapt resource value: 0x7f02014e
			public const int up_arr_sized = 2130837838;
			
			// aapt resource value: 0x7f02014f
			public const int white_bg_bottom_dashes = 2130837839;
			
			// aapt resource value: 0x7f020150
			public const int win_bet_bg = 2130837840;
			
			static Drawable() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
	}
}
#pragma warning restore 1591
