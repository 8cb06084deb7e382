#pragma warning disable 1591

namespace KinoStats {
	
	
	/// <summary>
	/// Class containing all of the package resources.
	/// </summary>
	public partial class Resource {
		
		public partial class String {
			
			public const int abc_action_bar_home_description = 2131689857;
			
			public const int abc_action_bar_up_description = 2131689858;
			
			public const int abc_action_menu_overflow_description = 2131689859;
			
			public const int abc_action_mode_done = 2131689860;
			
			public const int abc_activitychooserview_choose_application = 2131689862;
			
			public const int abc_activity_chooser_view_see_all = 2131689861;
			
			public const int abc_capital_off = 2131689863;
			
			public const int abc_capital_on = 2131689864;
			
			public const int abc_menu_alt_shortcut_label = 2131689865;
			
			public const int abc_menu_ctrl_shortcut_label = 2131689866;
			
			public const int abc_menu_delete_shortcut_label = 2131689867;
			
			public const int abc_menu_enter_shortcut_label = 2131689868;
			
			public const int abc_menu_function_shortcut_label = 2131689869;
			
			public const int abc_menu_meta_shortcut_label = 2131689870;
			
			public const int abc_menu_shift_shortcut_label = 2131689871;
			
			public const int abc_menu_space_shortcut_label = 2131689872;
			
			public const int abc_menu_sym_shortcut_label = 2131689873;
			
			public const int abc_prepend_shortcut_label = 2131689874;
			
			public const int abc_searchview_description_clear = 2131689876;
			
			public const int abc_searchview_description_query = 2131689877;
			
			public const int abc_searchview_description_search = 2131689878;
			
			public const int abc_searchview_description_submit = 2131689879;
			
			public const int abc_searchview_description_voice = 2131689880;
			
			public const int abc_search_hint = 2131689875;
			
			public const int abc_shareactionprovider_share_with = 2131689881;
			
			public const int abc_shareactionprovider_share_with_application = 2131689882;
			
			public const int abc_toolbar_collapse_description = 2131689883;
			
			public const int action_settings = 2131689884;
			
			public const int AdMob_PublisherId = 2131689472;
			
			public const int appbar_scrolling_view_behavior = 2131689887;
			
			public const int AppLogoDescription = 2131689473;
			
			public const int AppNameDash = 2131689474;
			
			public const int app_name = 2131689885;
			
			public const int app_slogan = 2131689886;
			
			public const int bottomsheet_action_expand_halfway = 2131689889;
			
			public const int bottom_sheet_behavior = 2131689888;
			
			public const int character_counter_content_description = 2131689890;
			
			public const int character_counter_overflowed_content_description = 2131689891;
			
			public const int character_counter_pattern = 2131689892;
			
			public const int chip_text = 2131689893;
			
			public const int clear_text_end_icon_content_description = 2131689894;
			
			public const int ColumnsStatistics_AddMoneyButton = 2131689475;
			
			public const int ColumnsStatistics_BetCount = 2131689476;
			
			public const int ColumnsStatistics_BetListTitle = 2131689477;
			
			public const int ColumnsStatistics_BrieflyResults = 2131689478;
			
			public const int ColumnsStatistics_CheckUntilNoOfResets = 2131689479;
			
			public const int ColumnsStatistics_CheckUntilTime = 2131689480;
			
			public const int ColumnsStatistics_ColumnBet = 2131689481;
			
			public const int ColumnsStatistics_ColumnBetRepeat = 2131689482;
			
			public const int ColumnsStatistics_ColumnDelay = 2131689483;
			
			public const int ColumnsStatistics_ColumnDelayRepeat = 2131689484;
			
			public const int ColumnsStatistics_Conditions = 2131689485;
			
			public const int ColumnsStatistics_Conditions_Less = 2131689486;
			
			public const int ColumnsStatistics_Conditions_More = 2131689487;
			
			public const int ColumnsStatistics_ContinueBetOnTheNextDay = 2131689488;
			
			public const int ColumnsStatistics_CurrnetConditions = 2131689489;
			
			public const int ColumnsStatistics_DateFrom = 2131689490;
			
			public const int ColumnsStatistics_DateTo = 2131689491;
			
			public const int ColumnsStatistics_MinusOneButton = 2131689492;
			
			public const int ColumnsStatistics_Money = 2131689493;
			
			public const int ColumnsStatistics_MoneyPerDrawCategoryTitle = 2131689494;
			
			public const int ColumnsStatistics_MoneyPerDrawSelection = 2131689495;
			
			public const int ColumnsStatistics_MoneyPerDrawTitle = 2131689496;
			
			public const int ColumnsStatistics_MoneyPerDraw_HowManyBets = 2131689497;
			
			public const int ColumnsStatistics_PlusOneButton = 2131689498;
			
			public const int ColumnsStatistics_ProcedureTitle = 2131689499;
			
			public const int ColumnsStatistics_RawCount = 2131689500;
			
			public const int ColumnsStatistics_Results_AtText = 2131689501;
			
			public const int ColumnsStatistics_Results_ColumnLostText = 2131689502;
			
			public const int ColumnsStatistics_Results_ColumnText = 2131689503;
			
			public const int ColumnsStatistics_Results_ColumnUncompletedFinalText = 2131689504;
			
			public const int ColumnsStatistics_Results_ColumnUncompletedText = 2131689505;
			
			public const int ColumnsStatistics_Results_ColumnWonText = 2131689506;
			
			public const int ColumnsStatistics_Results_ConditionsCheckUntilText = 2131689507;
			
			public const int ColumnsStatistics_Results_ConditionsReset_ColumnCancelledText = 2131689508;
			
			public const int ColumnsStatistics_Results_DayResultText = 2131689509;
			
			public const int ColumnsStatistics_Results_DayResult_LostText = 2131689510;
			
			public const int ColumnsStatistics_Results_DayResult_WonText = 2131689511;
			
			public const int ColumnsStatistics_Results_DaysIncompleteText = 2131689512;
			
			public const int ColumnsStatistics_Results_DaysLostText = 2131689513;
			
			public const int ColumnsStatistics_Results_DaysText = 2131689514;
			
			public const int ColumnsStatistics_Results_DaysWonText = 2131689515;
			
			public const int ColumnsStatistics_Results_FinalResultsText = 2131689516;
			
			public const int ColumnsStatistics_Results_FromText = 2131689517;
			
			public const int ColumnsStatistics_Results_GamesText = 2131689518;
			
			public const int ColumnsStatistics_Results_Income = 2131689519;
			
			public const int ColumnsStatistics_Results_IncomeFromAllDays = 2131689520;
			
			public const int ColumnsStatistics_Results_IncomeOutcomeText = 2131689521;
			
			public const int ColumnsStatistics_Results_LateAppearanceText = 2131689522;
			
			public const int ColumnsStatistics_Results_LostManyText = 2131689523;
			
			public const int ColumnsStatistics_Results_LostOnceText = 2131689524;
			
			public const int ColumnsStatistics_Results_LostOneText = 2131689525;
			
			public const int ColumnsStatistics_Results_LostWithAllRepeatsText = 2131689526;
			
			public const int ColumnsStatistics_Results_MoneyPerBet = 2131689527;
			
			public const int ColumnsStatistics_Results_MoneyText = 2131689528;
			
			public const int ColumnsStatistics_Results_NoMoreMoneyPerBetLeft = 2131689529;
			
			public const int ColumnsStatistics_Results_NumOfAppearancesText = 2131689530;
			
			public const int ColumnsStatistics_Results_NumOfConditionsResetText = 2131689531;
			
			public const int ColumnsStatistics_Results_NumOfRepeatsText = 2131689532;
			
			public const int ColumnsStatistics_Results_PercentageCompleteText = 2131689533;
			
			public const int ColumnsStatistics_Results_PlayNextText = 2131689534;
			
			public const int ColumnsStatistics_Results_StartUntilTimeConditionPassedText = 2131689535;
			
			public const int ColumnsStatistics_Results_WonText = 2131689536;
			
			public const int ColumnsStatistics_SearchButton = 2131689537;
			
			public const int ColumnsStatistics_SearchShortTitle = 2131689538;
			
			public const int ColumnsStatistics_SearchTitle = 2131689539;
			
			public const int ColumnsStatistics_StartUntil = 2131689540;
			
			public const int ColumnsStatistics_TimeFrom = 2131689541;
			
			public const int ColumnsStatistics_TimeTo = 2131689542;
			
			public const int Columns_ColumnsResultsPerNumbers = 2131689543;
			
			public const int Columns_ColumnsResultsPerNumbersCategoryShortTitle = 2131689544;
			
			public const int Columns_ColumnsResultsPerNumbersCategoryTitle = 2131689545;
			
			public const int Columns_ColumnsResultsPerNumbers_Instructions_Description = 2131689546;
			
			public const int Columns_ColumnsResultsPerNumbers_Instructions_SelectNumbers_Description = 2131689547;
			
			public const int Columns_ColumnsResultsPerNumbers_Instructions_SelectNumbers_ResultsTitle = 2131689548;
			
			public const int Columns_ColumnsResultsPerNumbers_Instructions_SelectNumbers_Title = 2131689549;
			
			public const int Columns_ColumnsResultsPerNumbers_Instructions_Title = 2131689550;
			
			public const int Columns_ColumnsResultsPerNumbers_NoResultsFound = 2131689551;
			
			public const int Columns_ColumnsResultsPerNumbers_ResultsDisplay_Title = 2131689552;
			
			public const int Columns_ColumnsStatistics = 2131689553;
			
			public const int Columns_Numbers = 2131689554;
			
			public const int Columns_ShowColumnsTitle = 2131689555;
			
			public const int Columns_Statistics_Hide_Button = 2131689556;
			
			public const int Columns_Statistics_Instructions_BetRepeat_Description = 2131689557;
			
			public const int Columns_Statistics_Instructions_BetRepeat_Title = 2131689558;
			
			public const int Columns_Statistics_Instructions_Bet_Description = 2131689559;
			
			public const int Columns_Statistics_Instructions_Bet_Title = 2131689560;
			
			public const int Columns_Statistics_Instructions_BrieflyResults_Description = 2131689561;
			
			public const int Columns_Statistics_Instructions_BrieflyResults_Title = 2131689562;
			
			public const int Columns_Statistics_Instructions_CheckUntilNoOfResets_Description = 2131689563;
			
			public const int Columns_Statistics_Instructions_CheckUntilNoOfResets_Title = 2131689564;
			
			public const int Columns_Statistics_Instructions_ConditionsCheckedTil_Description = 2131689565;
			
			public const int Columns_Statistics_Instructions_ConditionsCheckedTil_Title = 2131689566;
			
			public const int Columns_Statistics_Instructions_Conditions_Description = 2131689567;
			
			public const int Columns_Statistics_Instructions_Conditions_Title = 2131689568;
			
			public const int Columns_Statistics_Instructions_ContinueBetOnTheNextDay_Description = 2131689569;
			
			public const int Columns_Statistics_Instructions_ContinueBetOnTheNextDay_Title = 2131689570;
			
			public const int Columns_Statistics_Instructions_DelayRepeat_Description = 2131689571;
			
			public const int Columns_Statistics_Instructions_DelayRepeat_Title = 2131689572;
			
			public const int Columns_Statistics_Instructions_Delay_Description = 2131689573;
			
			public const int Columns_Statistics_Instructions_Delay_Title = 2131689574;
			
			public const int Columns_Statistics_Instructions_Description = 2131689575;
			
			public const int Columns_Statistics_Instructions_MoneyPerDraw_Description = 2131689576;
			
			public const int Columns_Statistics_Instructions_MoneyPerDraw_Title = 2131689577;
			
			public const int Columns_Statistics_Instructions_StartUntil_Description = 2131689578;
			
			public const int Columns_Statistics_Instructions_StartUntil_Title = 2131689579;
			
			public const int Columns_Statistics_Instructions_Title = 2131689580;
			
			public const int Columns_Statistics_MoneyPerDraw_InsertButton_Text = 2131689581;
			
			public const int Columns_Statistics_MoneyPerDraw_InsertMoney_Description = 2131689582;
			
			public const int Columns_Statistics_MoneyPerDraw_InsertMoney_TitlePerRow = 2131689583;
			
			public const int Columns_Statistics_MoneyPerDraw_SwitchTitle = 2131689584;
			
			public const int Columns_Statistics_MoneyPerDraw_Title = 2131689585;
			
			public const int Columns_Statistics_MoneyPerDraw_TitlePerRow = 2131689586;
			
			public const int Columns_Statistics_MoneyPerDraw_WithoutInput_Hint = 2131689587;
			
			public const int Columns_Statistics_Options_Button = 2131689588;
			
			public const int Common_BuyButton = 2131689589;
			
			public const int Common_Cancel = 2131689590;
			
			public const int Common_ChooseTime = 2131689591;
			
			public const int Common_CleanHistory = 2131689592;
			
			public const int Common_CleanHistory_Yes = 2131689593;
			
			public const int Common_Colon = 2131689594;
			
			public const int Common_Columns = 2131689595;
			
			public const int Common_DailySearchSwitch = 2131689596;
			
			public const int Common_DateFrom = 2131689597;
			
			public const int Common_DateRangeDescriptionContent = 2131689598;
			
			public const int Common_DateRangeDescriptionTitle = 2131689599;
			
			public const int Common_DateTo = 2131689600;
			
			public const int Common_DefaultFromTimePickerButton = 2131689601;
			
			public const int Common_DefaultToTimePickerButton = 2131689602;
			
			public const int Common_Draws = 2131689603;
			
			public const int Common_Error_NoInternetConnectionFound = 2131689604;
			
			public const int Common_Error_TaskCancelled = 2131689605;
			
			public const int Common_Error_UnableToGetDraws = 2131689606;
			
			public const int Common_FilledBullet = 2131689607;
			
			public const int Common_FromDateToDate = 2131689608;
			
			public const int common_google_play_services_unknown_issue = 2131689895;
			
			public const int Common_History = 2131689609;
			
			public const int Common_HistoryDescriptionContent = 2131689610;
			
			public const int Common_HistoryDescriptionTitle = 2131689611;
			
			public const int Common_HistoryWithColon = 2131689612;
			
			public const int Common_Info = 2131689613;
			
			public const int Common_InformationIconContentDescription = 2131689614;
			
			public const int Common_Instructions_DeleteHistoryBeforeSearch_Description = 2131689615;
			
			public const int Common_Instructions_DeleteHistoryBeforeSearch_Title = 2131689616;
			
			public const int Common_Instructions_OptionsTitle = 2131689617;
			
			public const int Common_Instructions_Title = 2131689618;
			
			public const int Common_NoBrowserFound = 2131689619;
			
			public const int Common_Notification_Message = 2131689620;
			
			public const int Common_Notification_Title = 2131689621;
			
			public const int Common_OddEven = 2131689622;
			
			public const int Common_Options = 2131689623;
			
			public const int Common_OptionsTitle = 2131689624;
			
			public const int Common_OptionsTitleWithoutTone = 2131689625;
			
			public const int Common_PurchasesCanBeMadeFrom = 2131689626;
			
			public const int Common_SearchCanceled = 2131689627;
			
			public const int Common_SearchMessage = 2131689628;
			
			public const int Common_SearchMessageWithPercentage = 2131689629;
			
			public const int Common_SearchResultsTitle = 2131689630;
			
			public const int Common_SearchTitle = 2131689631;
			
			public const int Common_Show = 2131689632;
			
			public const int Common_ShowWithTone = 2131689633;
			
			public const int Common_UnlockDateRangeTextView = 2131689634;
			
			public const int Common_UnlockDateRangeTitle = 2131689635;
			
			public const int Common_UnlockDateRange_ActionDescription = 2131689636;
			
			public const int Common_UnlockDateRange_Description = 2131689637;
			
			public const int copy_toast_msg = 2131689896;
			
			public const int error_icon_content_description = 2131689897;
			
			public const int exposed_dropdown_menu_content_description = 2131689898;
			
			public const int fab_transformation_scrim_behavior = 2131689899;
			
			public const int fab_transformation_sheet_behavior = 2131689900;
			
			public const int fallback_menu_item_copy_link = 2131689901;
			
			public const int fallback_menu_item_open_in_browser = 2131689902;
			
			public const int fallback_menu_item_share_link = 2131689903;
			
			public const int FullScreen_InterstitialDd_UunitId = 2131689638;
			
			public const int hide_bottom_view_on_scroll_behavior = 2131689904;
			
			public const int icon_content_description = 2131689905;
			
			public const int Info_AdditionalInfo = 2131689639;
			
			public const int Info_AskForAFeature = 2131689640;
			
			public const int Info_AskForAFeatureEmail = 2131689641;
			
			public const int Info_AskForAFeatureSubject = 2131689642;
			
			public const int Info_AskForAFeature_ErrorNoEmailClientsFound = 2131689643;
			
			public const int Info_FAQ = 2131689644;
			
			public const int Info_HowToUseTheApp = 2131689645;
			
			public const int Info_PrivacyPolicy = 2131689646;
			
			public const int Info_PrivacyPolicyURL = 2131689647;
			
			public const int Info_ShowPropability = 2131689648;
			
			public const int Info_ShowPropabilityDescription = 2131689649;
			
			public const int Info_ShowPropabilityNumbersToPlay = 2131689650;
			
			public const int Info_ShowPropabilityNumbersWon = 2131689651;
			
			public const int Info_ShowPropabilityResult = 2131689652;
			
			public const int Info_ShowPropabilityTitle = 2131689653;
			
			public const int Info_ShowPropabilityVersion = 2131689654;
			
			public const int Info_UserGuide = 2131689655;
			
			public const int Info_UserGuideFeaturesContent = 2131689656;
			
			public const int Info_UserGuideFeaturesContent2 = 2131689657;
			
			public const int Info_UserGuideFeaturesDetailsContent = 2131689658;
			
			public const int Info_UserGuideFeaturesDetailsContent2 = 2131689659;
			
			public const int Info_UserGuideFeaturesDetailsTitle = 2131689660;
			
			public const int Info_UserGuideFeaturesTitle = 2131689661;
			
			public const int Info_UserGuideMainText = 2131689662;
			
			public const int Info_UserGuideMainTitle = 2131689663;
			
			public const int Info_UserGuiderContent = 2131689664;
			
			public const int Info_WhyNoResults = 2131689665;
			
			public const int Info_WhyNoResultsContent = 2131689666;
			
			public const int item_view_role_description = 2131689906;
			
			public const int KinoStats_KinoParameters_GR = 2131689667;
			
			public const int KinoStats_KinoParameters_GR_ = 2131689668;
			
			public const int KinoStats_KinoUrl_GR = 2131689669;
			
			public const int KinoStats_PrivacyUrl = 2131689670;
			
			public const int library_name = 2131689907;
			
			public const int Local_service_label = 2131689671;
			
			public const int Local_service_notification_identifier = 2131689672;
			
			public const int Main_DontAskAgain = 2131689673;
			
			public const int Main_Rate = 2131689674;
			
			public const int Main_RateUsDescription = 2131689675;
			
			public const int Main_RateUsTitle = 2131689676;
			
			public const int Main_RemindLater = 2131689677;
			
			public const int material_clock_display_divider = 2131689908;
			
			public const int material_clock_toggle_content_description = 2131689909;
			
			public const int material_hour_selection = 2131689910;
			
			public const int material_hour_suffix = 2131689911;
			
			public const int material_minute_selection = 2131689912;
			
			public const int material_minute_suffix = 2131689913;
			
			public const int material_motion_easing_accelerated = 2131689914;
			
			public const int material_motion_easing_decelerated = 2131689915;
			
			public const int material_motion_easing_emphasized = 2131689916;
			
			public const int material_motion_easing_linear = 2131689917;
			
			public const int material_motion_easing_standard = 2131689918;
			
			public const int material_slider_range_end = 2131689919;
			
			public const int material_slider_range_start = 2131689920;
			
			public const int material_timepicker_am = 2131689921;
			
			public const int material_timepicker_clock_mode_description = 2131689922;
			
			public const int material_timepicker_hour = 2131689923;
			
			public const int material_timepicker_minute = 2131689924;
			
			public const int material_timepicker_pm = 2131689925;
			
			public const int material_timepicker_select_time = 2131689926;
			
			public const int material_timepicker_text_input_mode_description = 2131689927;
			
			public const int Menu_Columns = 2131689678;
			
			public const int Menu_ColumnsResultsPerNumbers = 2131689679;
			
			public const int Menu_ColumnsStatistics = 2131689680;
			
			public const int Menu_Draws = 2131689682;
			
			public const int Menu_DrawSearch = 2131689681;
			
			public const int Menu_DrawsPerFrequency = 2131689683;
			
			public const int Menu_Info = 2131689684;
			
			public const int Menu_OddEven = 2131689685;
			
			public const int Menu_OddEvenDelays = 2131689686;
			
			public const int Menu_OddEvenNotifications = 2131689687;
			
			public const int Menu_OddEvenResults = 2131689688;
			
			public const int Menu_Options = 2131689689;
			
			public const int Menu_Rate = 2131689690;
			
			public const int Menu_Share = 2131689691;
			
			public const int mtrl_badge_numberless_content_description = 2131689928;
			
			public const int mtrl_chip_close_icon_content_description = 2131689929;
			
			public const int mtrl_exceed_max_badge_number_content_description = 2131689930;
			
			public const int mtrl_exceed_max_badge_number_suffix = 2131689931;
			
			public const int mtrl_picker_a11y_next_month = 2131689932;
			
			public const int mtrl_picker_a11y_prev_month = 2131689933;
			
			public const int mtrl_picker_announce_current_selection = 2131689934;
			
			public const int mtrl_picker_cancel = 2131689935;
			
			public const int mtrl_picker_confirm = 2131689936;
			
			public const int mtrl_picker_date_header_selected = 2131689937;
			
			public const int mtrl_picker_date_header_title = 2131689938;
			
			public const int mtrl_picker_date_header_unselected = 2131689939;
			
			public const int mtrl_picker_day_of_week_column_header = 2131689940;
			
			public const int mtrl_picker_invalid_format = 2131689941;
			
			public const int mtrl_picker_invalid_format_example = 2131689942;
			
			public const int mtrl_picker_invalid_format_use = 2131689943;
			
			public const int mtrl_picker_invalid_range = 2131689944;
			
			public const int mtrl_picker_navigate_to_year_description = 2131689945;
			
			public const int mtrl_picker_out_of_range = 2131689946;
			
			public const int mtrl_picker_range_header_only_end_selected = 2131689947;
			
			public const int mtrl_picker_range_header_only_start_selected = 2131689948;
			
			public const int mtrl_picker_range_header_selected = 2131689949;
			
			public const int mtrl_picker_range_header_title = 2131689950;
			
			public const int mtrl_picker_range_header_unselected = 2131689951;
			
			public const int mtrl_picker_save = 2131689952;
			
			public const int mtrl_picker_text_input_date_hint = 2131689953;
			
			public const int mtrl_picker_text_input_date_range_end_hint = 2131689954;
			
			public const int mtrl_picker_text_input_date_range_start_hint = 2131689955;
			
			public const int mtrl_picker_text_input_day_abbr = 2131689956;
			
			public const int mtrl_picker_text_input_month_abbr = 2131689957;
			
			public const int mtrl_picker_text_input_year_abbr = 2131689958;
			
			public const int mtrl_picker_toggle_to_calendar_input_mode = 2131689959;
			
			public const int mtrl_picker_toggle_to_day_selection = 2131689960;
			
			public const int mtrl_picker_toggle_to_text_input_mode = 2131689961;
			
			public const int mtrl_picker_toggle_to_year_selection = 2131689962;
			
			public const int navigation_drawer_close = 2131689963;
			
			public const int navigation_drawer_open = 2131689964;
			
			public const int NumbersFrequency_Appearances = 2131689692;
			
			public const int NumbersFrequency_BonmusWith = 2131689693;
			
			public const int NumbersFrequency_DisplayResults_BonusSubTitle = 2131689694;
			
			public const int NumbersFrequency_DisplayResults_NumbersWithLessTitle = 2131689695;
			
			public const int NumbersFrequency_DisplayResults_NumbersWithMoreTitle = 2131689696;
			
			public const int NumbersFrequency_IncludeTime = 2131689697;
			
			public const int NumbersFrequency_Instructions_Description = 2131689698;
			
			public const int NumbersFrequency_Instructions_NumbersToShow_Description = 2131689699;
			
			public const int NumbersFrequency_Instructions_NumbersToShow_Title = 2131689700;
			
			public const int NumbersFrequency_Instructions_NumbersWithMoreDescription = 2131689701;
			
			public const int NumbersFrequency_Instructions_NumbersWithMoreTitle = 2131689702;
			
			public const int NumbersFrequency_Instructions_Title = 2131689703;
			
			public const int NumbersFrequency_NumbersButton = 2131689704;
			
			public const int NumbersFrequency_NumbersToShow = 2131689705;
			
			public const int NumbersFrequency_NumbersWith = 2131689706;
			
			public const int NumbersFrequency_Spinner_Less = 2131689707;
			
			public const int NumbersFrequency_Spinner_More = 2131689708;
			
			public const int NumbersPredictions_ButtonSearch = 2131689709;
			
			public const int NumbersPredictions_FromTime = 2131689710;
			
			public const int NumbersPredictions_Instructions_DateRangeDescription = 2131689711;
			
			public const int NumbersPredictions_Instructions_ResultsDescription = 2131689712;
			
			public const int NumbersPredictions_Instructions_ResultsTitle = 2131689713;
			
			public const int NumbersPredictions_Instructions_SelectedNumbersDescription = 2131689714;
			
			public const int NumbersPredictions_NoDrawsFound = 2131689715;
			
			public const int NumbersPredictions_Results_ResultDateRangeTitle = 2131689716;
			
			public const int NumbersPredictions_Results_ResultTitle = 2131689717;
			
			public const int NumbersPredictions_SelectAmountOfNumbers = 2131689718;
			
			public const int NumbersPredictions_Title = 2131689719;
			
			public const int NumbersPredictions_Title_WithoutTone = 2131689720;
			
			public const int NumbersPredictions_ToTime = 2131689721;
			
			public const int NumbersSearch_BonusAndFrequency = 2131689722;
			
			public const int NumbersSearch_BonusAndFrequencyCategoryTitle = 2131689723;
			
			public const int NumbersSearch_ButtonSearch = 2131689724;
			
			public const int NumbersSearch_Clear = 2131689725;
			
			public const int NumbersSearch_DeselectAll = 2131689726;
			
			public const int NumbersSearch_Error_ZeroNumbersSelected = 2131689727;
			
			public const int NumbersSearch_IncludeDrawTime = 2131689728;
			
			public const int NumbersSearch_Instructions_Description = 2131689729;
			
			public const int NumbersSearch_Instructions_Option_AllNumbers = 2131689730;
			
			public const int NumbersSearch_Instructions_Option_AnyNumbers = 2131689731;
			
			public const int NumbersSearch_Instructions_Option_IncludeTime = 2131689732;
			
			public const int NumbersSearch_Instructions_Option_SearchPerNumber = 2131689733;
			
			public const int NumbersSearch_Instructions_ShowResultsTitle = 2131689734;
			
			public const int NumbersSearch_Instructions_ShowResults_AnyNumbers = 2131689735;
			
			public const int NumbersSearch_Instructions_Title = 2131689736;
			
			public const int NumbersSearch_MoneySelectionAlertDialogTitle = 2131689737;
			
			public const int NumbersSearch_NumberSelectionAlertDialogTitle = 2131689738;
			
			public const int NumbersSearch_NumberSelectionButtonTitle = 2131689739;
			
			public const int NumbersSearch_NumberSelection_ErrorSelectingMoreThan12 = 2131689740;
			
			public const int NumbersSearch_NumbersHint = 2131689741;
			
			public const int NumbersSearch_NumbersTitle = 2131689742;
			
			public const int NumbersSearch_ResultsDisplay_Date = 2131689743;
			
			public const int NumbersSearch_ResultsDisplay_Draws = 2131689744;
			
			public const int NumbersSearch_ResultsDisplay_DrawsFounded = 2131689745;
			
			public const int NumbersSearch_ResultsDisplay_DrawsFoundedWithHoursFound = 2131689746;
			
			public const int NumbersSearch_ResultsDisplay_NoNumbersFounded = 2131689747;
			
			public const int NumbersSearch_ResultsDisplay_Numbers = 2131689748;
			
			public const int NumbersSearch_ResultsDisplay_SingleNumber = 2131689749;
			
			public const int NumbersSearch_SearchPerNumber = 2131689750;
			
			public const int NumbersSearch_ShowResultsTitle = 2131689751;
			
			public const int NumbersSearch_ShowResults_AllNumbers = 2131689752;
			
			public const int NumbersSearch_ShowResults_AnyNumbers = 2131689753;
			
			public const int OddEven = 2131689754;
			
			public const int OddEven_ClearHistoryCheckboxTitle = 2131689755;
			
			public const int OddEven_DelaysTabTitle = 2131689756;
			
			public const int OddEven_Delays_Instructions_Choices_Description = 2131689757;
			
			public const int OddEven_Delays_Instructions_Choices_Title = 2131689758;
			
			public const int OddEven_Delays_Instructions_Description = 2131689759;
			
			public const int OddEven_Delays_Instructions_Title = 2131689760;
			
			public const int OddEven_DisplayResults_AllDraws_Title = 2131689761;
			
			public const int OddEven_DisplayResults_DelaysPerDraw = 2131689762;
			
			public const int OddEven_DisplayResults_Delays_Title = 2131689763;
			
			public const int OddEven_DisplayResults_Draws_Title = 2131689764;
			
			public const int OddEven_DisplayResults_Evens_Title = 2131689765;
			
			public const int OddEven_DisplayResults_Odds_Title = 2131689766;
			
			public const int OddEven_DrawCheckbox = 2131689767;
			
			public const int OddEven_DrawFirstLetter = 2131689768;
			
			public const int OddEven_Draws = 2131689769;
			
			public const int OddEven_EvenCheckbox = 2131689770;
			
			public const int OddEven_EvenFirstLetter = 2131689771;
			
			public const int OddEven_NoOptionsChecked = 2131689772;
			
			public const int OddEven_NotificationId = 2131689773;
			
			public const int OddEven_NotificationsButton = 2131689777;
			
			public const int OddEven_NotificationsBuyDescription = 2131689778;
			
			public const int OddEven_NotificationsBuyNavigateToSettingsDescription = 2131689779;
			
			public const int OddEven_NotificationsDescription = 2131689780;
			
			public const int OddEven_NotificationsShortTitle = 2131689781;
			
			public const int OddEven_NotificationsTabTitle = 2131689782;
			
			public const int OddEven_NotificationsTitle = 2131689783;
			
			public const int OddEven_Notifications_AlertTitle = 2131689784;
			
			public const int OddEven_Notifications_ChannelDescription = 2131689785;
			
			public const int OddEven_Notifications_Instructions_Choices_Description = 2131689786;
			
			public const int OddEven_Notifications_Instructions_Choices_Title = 2131689787;
			
			public const int OddEven_Notifications_Instructions_Description = 2131689788;
			
			public const int OddEven_Notifications_Instructions_HowNotificationsAreBeingDisplayed_Description = 2131689789;
			
			public const int OddEven_Notifications_Instructions_HowNotificationsAreBeingDisplayed_Title = 2131689790;
			
			public const int OddEven_Notifications_Instructions_Minimize_Description = 2131689791;
			
			public const int OddEven_Notifications_Instructions_Minimize_Title = 2131689792;
			
			public const int OddEven_Notifications_Instructions_NotificationType_Description = 2131689793;
			
			public const int OddEven_Notifications_Instructions_NotificationType_Title = 2131689794;
			
			public const int OddEven_Notifications_Instructions_Title = 2131689795;
			
			public const int OddEven_Notifications_LiveResults_Draws = 2131689796;
			
			public const int OddEven_Notifications_LiveResults_Evens = 2131689797;
			
			public const int OddEven_Notifications_LiveResults_Header = 2131689798;
			
			public const int OddEven_Notifications_LiveResults_Odds = 2131689799;
			
			public const int OddEven_Notifications_LiveResults_Title = 2131689800;
			
			public const int OddEven_NotificationType = 2131689774;
			
			public const int OddEven_NotificationType_Sound = 2131689775;
			
			public const int OddEven_NotificationType_Vibration = 2131689776;
			
			public const int OddEven_OddCheckbox = 2131689801;
			
			public const int OddEven_OddEven = 2131689802;
			
			public const int OddEven_OddEven_Title = 2131689803;
			
			public const int OddEven_OddFirstLetter = 2131689804;
			
			public const int OddEven_ResultsTabTitle = 2131689805;
			
			public const int OddEven_Results_Bonus = 2131689806;
			
			public const int OddEven_Results_Column = 2131689807;
			
			public const int OddEven_Results_Draw = 2131689808;
			
			public const int OddEven_Results_Even = 2131689809;
			
			public const int OddEven_Results_Instructions_Description = 2131689810;
			
			public const int OddEven_Results_Instructions_Title = 2131689811;
			
			public const int OddEven_Results_NoResultsFound = 2131689812;
			
			public const int OddEven_Results_Odd = 2131689813;
			
			public const int OddEven_Results_Wins = 2131689814;
			
			public const int OddEven_ShowDelaysTitle = 2131689815;
			
			public const int OddEven_ShowDrawsButton = 2131689816;
			
			public const int OddEven_ShowDrawsTitle = 2131689817;
			
			public const int OddEven_SilentNotificationId = 2131689818;
			
			public const int OddEven_TimeError_KinoNotAvailable = 2131689819;
			
			public const int OddEven_TimeFrom = 2131689820;
			
			public const int OddEven_TimeTo = 2131689821;
			
			public const int offline_notification_text = 2131689965;
			
			public const int offline_notification_title = 2131689966;
			
			public const int offline_opt_in_confirm = 2131689967;
			
			public const int offline_opt_in_confirmation = 2131689968;
			
			public const int offline_opt_in_decline = 2131689969;
			
			public const int offline_opt_in_message = 2131689970;
			
			public const int offline_opt_in_title = 2131689971;
			
			public const int Options_AlreadyPurchased = 2131689822;
			
			public const int Options_DeleteDraws = 2131689823;
			
			public const int Options_DeleteDrawsButton = 2131689824;
			
			public const int Options_DeleteDrawsDescription = 2131689825;
			
			public const int Options_GeneralFeatures = 2131689826;
			
			public const int Options_InternetUnavailable = 2131689827;
			
			public const int Options_InternetUnavailable_AlreadyPurchasedButton = 2131689828;
			
			public const int Options_InternetUnavailable_PurchaseButton = 2131689829;
			
			public const int Options_PaidDescription = 2131689830;
			
			public const int Options_PaidFunctions_ErrorAlreadyOwned = 2131689831;
			
			public const int Options_PaidFunctions_ErrorAppStoreUnavailable = 2131689832;
			
			public const int Options_PaidFunctions_ErrorBillingUnavailable = 2131689833;
			
			public const int Options_PaidFunctions_ErrorPaymentInvalid = 2131689834;
			
			public const int Options_PaidFunctions_ErrorPaymentNotAllowed = 2131689835;
			
			public const int Options_PaidFunctions_ErrorUserCancelled = 2131689836;
			
			public const int Options_PaidFunctions_Payload = 2131689837;
			
			public const int Options_PaidFunctions_PurchaseAdRemoval = 2131689838;
			
			public const int Options_PaidFunctions_PurchaseDateRangeExtend = 2131689839;
			
			public const int Options_PaidFunctions_PurchaseOddEvenNotification = 2131689840;
			
			public const int Options_PaidFunctions_PurchasesNotFound = 2131689841;
			
			public const int Options_PaidFunctions_PurchasesRestored = 2131689842;
			
			public const int Options_ProFeatures = 2131689843;
			
			public const int Options_PurchaseAdRemoval = 2131689844;
			
			public const int Options_PurchaseAdRemovalDescription = 2131689845;
			
			public const int Options_PurchaseDateRangeExtend = 2131689846;
			
			public const int Options_PurchaseDateRangeExtendlDescription = 2131689847;
			
			public const int Options_PurchaseOddEvenNotification = 2131689848;
			
			public const int Options_PurchaseOddEvenNotificationlDescription = 2131689849;
			
			public const int Options_PurchasePendingButton = 2131689850;
			
			public const int Options_PurchasePendingMessage = 2131689851;
			
			public const int Options_RestorePurchase = 2131689852;
			
			public const int Options_RestoreUnavailable = 2131689853;
			
			public const int password_toggle_content_description = 2131689972;
			
			public const int path_password_eye = 2131689973;
			
			public const int path_password_eye_mask_strike_through = 2131689974;
			
			public const int path_password_eye_mask_visible = 2131689975;
			
			public const int path_password_strike_through = 2131689976;
			
			public const int prompt = 2131689977;
			
			public const int s1 = 2131689978;
			
			public const int s2 = 2131689979;
			
			public const int s3 = 2131689980;
			
			public const int s4 = 2131689981;
			
			public const int s5 = 2131689982;
			
			public const int s6 = 2131689983;
			
			public const int s7 = 2131689984;
			
			public const int Search = 2131689854;
			
			public const int search_menu_title = 2131689985;
			
			public const int Service_UpdatedSince = 2131689855;
			
			public const int Statistics = 2131689856;
			
			public const int status_bar_notification_info_overflow = 2131689986;
		}
	}
}
#pragma warning restore 1591
