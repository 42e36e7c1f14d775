#pragma warning disable 1591

namespace RentaTia {
	
	
	/// <summary>
	/// Gets the resources.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource {
    static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
			
			public static void UpdateIdValues() {
				global::ZXing.Mobile.Resource.Id.contentFrame = global::RentaTia.Resource.Id.contentFrame;
				global::ZXing.Mobile.Resource.Layout.zxingscanneractivitylayout = global::RentaTia.Resource.Layout.zxingscanneractivitylayout;
				global::ZXing.Mobile.Resource.Layout.zxingscannerfragmentlayout = global::RentaTia.Resource.Layout.zxingscannerfragmentlayout;
			}
			
		public class Attribute {
			
			// aapt resource value: 0x7f010010
			public const int ambientEnabled = 2130771984;
			
			// aapt resource value: 0x7f010014
			public const int buttonSize = 2130771988;
			
			// aapt resource value: 0x7f010001
			public const int cameraBearing = 2130771969;
			
			// aapt resource value: 0x7f010002
			public const int cameraTargetLat = 2130771970;
			
			// aapt resource value: 0x7f010003
			public const int cameraTargetLng = 2130771971;
			
			// aapt resource value: 0x7f010004
			public const int cameraTilt = 2130771972;
			
			// aapt resource value: 0x7f010005
			public const int cameraZoom = 2130771973;
			
			// aapt resource value: 0x7f010013
			public const int circleCrop = 2130771987;
			
			// aapt resource value: 0x7f010015
			public const int colorScheme = 2130771989;
			
			// aapt resource value: 0x7f010012
			public const int imageAspectRatio = 2130771986;
			
			// aapt resource value: 0x7f010011
			public const int imageAspectRatioAdjust = 2130771985;
			
			// aapt resource value: 0x7f010006
			public const int liteMode = 2130771974;
			
			// aapt resource value: 0x7f010000
			public const int mapType = 2130771968;
			
			// aapt resource value: 0x7f010016
			public const int scopeUris = 2130771990;
			
			// aapt resource value: 0x7f010007
			public const int uiCompass = 2130771975;
			
			// aapt resource value: 0x7f01000f
			public const int uiMapToolbar = 2130771983;
			
			// aapt resource value: 0x7f010008
			public const int uiRotateGestures = 2130771976;
			
			// aapt resource value: 0x7f010009
			public const int uiScrollGestures = 2130771977;
			
			// aapt resource value: 0x7f01000a
			public const int uiTiltGestures = 2130771978;
			
			// aapt resource value: 0x7f01000b
			public const int uiZoomControls = 2130771979;
			
			// aapt resource value: 0x7f01000c
			public const int uiZoomGestures = 2130771980;
			
			// aapt resource value: 0x7f01000d
			public const int useViewLifecycle = 2130771981;
			
			// aapt resource value: 0x7f01000e
			public const int zOrderOnTop = 2130771982;
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public class Color {
			
			// aapt resource value: 0x7f05000e
			public const int common_action_bar_splitter = 2131034126;
			
			// aapt resource value: 0x7f050018
			public const int common_google_signin_btn_text_dark = 2131034136;
			
			// aapt resource value: 0x7f05000f
			public const int common_google_signin_btn_text_dark_default = 2131034127;
			
			// aapt resource value: 0x7f050011
			public const int common_google_signin_btn_text_dark_disabled = 2131034129;
			
			// aapt resource value: 0x7f050012
			public const int common_google_signin_btn_text_dark_focused = 2131034130;
			
			// aapt resource value: 0x7f050010
			public const int common_google_signin_btn_text_dark_pressed = 2131034128;
			
			// aapt resource value: 0x7f050019
			public const int common_google_signin_btn_text_light = 2131034137;
			
			// aapt resource value: 0x7f050013
			public const int common_google_signin_btn_text_light_default = 2131034131;
			
			// aapt resource value: 0x7f050015
			public const int common_google_signin_btn_text_light_disabled = 2131034133;
			
			// aapt resource value: 0x7f050016
			public const int common_google_signin_btn_text_light_focused = 2131034134;
			
			// aapt resource value: 0x7f050014
			public const int common_google_signin_btn_text_light_pressed = 2131034132;
			
			// aapt resource value: 0x7f05001a
			public const int common_plus_signin_btn_text_dark = 2131034138;
			
			// aapt resource value: 0x7f050006
			public const int common_plus_signin_btn_text_dark_default = 2131034118;
			
			// aapt resource value: 0x7f050008
			public const int common_plus_signin_btn_text_dark_disabled = 2131034120;
			
			// aapt resource value: 0x7f050009
			public const int common_plus_signin_btn_text_dark_focused = 2131034121;
			
			// aapt resource value: 0x7f050007
			public const int common_plus_signin_btn_text_dark_pressed = 2131034119;
			
			// aapt resource value: 0x7f05001b
			public const int common_plus_signin_btn_text_light = 2131034139;
			
			// aapt resource value: 0x7f05000a
			public const int common_plus_signin_btn_text_light_default = 2131034122;
			
			// aapt resource value: 0x7f05000c
			public const int common_plus_signin_btn_text_light_disabled = 2131034124;
			
			// aapt resource value: 0x7f05000d
			public const int common_plus_signin_btn_text_light_focused = 2131034125;
			
			// aapt resource value: 0x7f05000b
			public const int common_plus_signin_btn_text_light_pressed = 2131034123;
			
			// aapt resource value: 0x7f050017
			public const int headerColor = 2131034135;
			
			// aapt resource value: 0x7f050002
			public const int place_autocomplete_prediction_primary_text = 2131034114;
			
			// aapt resource value: 0x7f050003
			public const int place_autocomplete_prediction_primary_text_highlight = 2131034115;
			
			// aapt resource value: 0x7f050004
			public const int place_autocomplete_prediction_secondary_text = 2131034116;
			
			// aapt resource value: 0x7f050001
			public const int place_autocomplete_search_hint = 2131034113;
			
			// aapt resource value: 0x7f050000
			public const int place_autocomplete_search_text = 2131034112;
			
			// aapt resource value: 0x7f050005
			public const int place_autocomplete_separator = 2131034117;
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
		
		public class Dimension {
			
			// aapt resource value: 0x7f060000
			public const int place_autocomplete_button_padding = 2131099648;
			
			// aapt resource value: 0x7f060008
			public const int place_autocomplete_powered_by_google_height = 2131099656;
			
			// aapt resource value: 0x7f060009
			public const int place_autocomplete_powered_by_google_start = 2131099657;
			
			// aapt resource value: 0x7f060003
			public const int place_autocomplete_prediction_height = 2131099651;
			
			// aapt resource value: 0x7f060004
			public const int place_autocomplete_prediction_horizontal_margin = 2131099652;
			
			// aapt resource value: 0x7f060005
			public const int place_autocomplete_prediction_primary_text = 2131099653;
			
			// aapt resource value: 0x7f060006
			public const int place_autocomplete_prediction_secondary_text = 2131099654;
			
			// aapt resource value: 0x7f060002
			public const int place_autocomplete_progress_horizontal_margin = 2131099650;
			
			// aapt resource value: 0x7f060001
			public const int place_autocomplete_progress_size = 2131099649;
			
			// aapt resource value: 0x7f060007
			public const int place_autocomplete_separator_start = 2131099655;
			
			static Dimension() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Dimension() {
			}
		}
		
		public class Drawable {
			
			// aapt resource value: 0x7f02009e
			public const int abs = 2130837662;
			
			// aapt resource value: 0x7f02009f
			public const int actionBarBackground = 2130837663;
			
			// aapt resource value: 0x7f020000
			public const int applogo = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int backbutton = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int backgroundblue = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int backgroundheader = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int backgroundpaper = 2130837508;
			
			// aapt resource value: 0x7f0200a0
			public const int balon_3v = 2130837664;
			
			// aapt resource value: 0x7f0200a1
			public const int balon_4v = 2130837665;
			
			// aapt resource value: 0x7f0200a2
			public const int balon_big_v = 2130837666;
			
			// aapt resource value: 0x7f020005
			public const int border = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int borderDark = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int borderGreen = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int borderLight = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int camarabuttonshadow = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public const int cameraswitchshadow = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public const int cbcmarker = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public const int cityAdventuresIcon = 2130837516;
			
			// aapt resource value: 0x7f0200a3
			public const int clouds = 2130837667;
			
			// aapt resource value: 0x7f02000d
			public const int common_full_open_on_phone = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public const int common_google_signin_btn_icon_dark = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public const int common_google_signin_btn_icon_dark_disabled = 2130837519;
			
			// aapt resource value: 0x7f020010
			public const int common_google_signin_btn_icon_dark_focused = 2130837520;
			
			// aapt resource value: 0x7f020011
			public const int common_google_signin_btn_icon_dark_normal = 2130837521;
			
			// aapt resource value: 0x7f020012
			public const int common_google_signin_btn_icon_dark_pressed = 2130837522;
			
			// aapt resource value: 0x7f020013
			public const int common_google_signin_btn_icon_light = 2130837523;
			
			// aapt resource value: 0x7f020014
			public const int common_google_signin_btn_icon_light_disabled = 2130837524;
			
			// aapt resource value: 0x7f020015
			public const int common_google_signin_btn_icon_light_focused = 2130837525;
			
			// aapt resource value: 0x7f020016
			public const int common_google_signin_btn_icon_light_normal = 2130837526;
			
			// aapt resource value: 0x7f020017
			public const int common_google_signin_btn_icon_light_pressed = 2130837527;
			
			// aapt resource value: 0x7f020018
			public const int common_google_signin_btn_text_dark = 2130837528;
			
			// aapt resource value: 0x7f020019
			public const int common_google_signin_btn_text_dark_disabled = 2130837529;
			
			// aapt resource value: 0x7f02001a
			public const int common_google_signin_btn_text_dark_focused = 2130837530;
			
			// aapt resource value: 0x7f02001b
			public const int common_google_signin_btn_text_dark_normal = 2130837531;
			
			// aapt resource value: 0x7f02001c
			public const int common_google_signin_btn_text_dark_pressed = 2130837532;
			
			// aapt resource value: 0x7f02001d
			public const int common_google_signin_btn_text_light = 2130837533;
			
			// aapt resource value: 0x7f02001e
			public const int common_google_signin_btn_text_light_disabled = 2130837534;
			
			// aapt resource value: 0x7f02001f
			public const int common_google_signin_btn_text_light_focused = 2130837535;
			
			// aapt resource value: 0x7f020020
			public const int common_google_signin_btn_text_light_normal = 2130837536;
			
			// aapt resource value: 0x7f020021
			public const int common_google_signin_btn_text_light_pressed = 2130837537;
			
			// aapt resource value: 0x7f020022
			public const int common_ic_googleplayservices = 2130837538;
			
			// aapt resource value: 0x7f020023
			public const int common_plus_signin_btn_icon_dark = 2130837539;
			
			// aapt resource value: 0x7f020024
			public const int common_plus_signin_btn_icon_dark_disabled = 2130837540;
			
			// aapt resource value: 0x7f020025
			public const int common_plus_signin_btn_icon_dark_focused = 2130837541;
			
			// aapt resource value: 0x7f020026
			public const int common_plus_signin_btn_icon_dark_normal = 2130837542;
			
			// aapt resource value: 0x7f020027
			public const int common_plus_signin_btn_icon_dark_pressed = 2130837543;
			
			// aapt resource value: 0x7f020028
			public const int common_plus_signin_btn_icon_light = 2130837544;
			
			// aapt resource value: 0x7f020029
			public const int common_plus_signin_btn_icon_light_disabled = 2130837545;
			
			// aapt resource value: 0x7f02002a
			public const int common_plus_signin_btn_icon_light_focused = 2130837546;
			
			// aapt resource value: 0x7f02002b
			public const int common_plus_signin_btn_icon_light_normal = 2130837547;
			
			// aapt resource value: 0x7f02002c
			public const int common_plus_signin_btn_icon_light_pressed = 2130837548;
			
			// aapt resource value: 0x7f02002d
			public const int common_plus_signin_btn_text_dark = 2130837549;
			
			// aapt resource value: 0x7f02002e
			public const int common_plus_signin_btn_text_dark_disabled = 2130837550;
			
			// aapt resource value: 0x7f02002f
			public const int common_plus_signin_btn_text_dark_focused = 2130837551;
			
			// aapt resource value: 0x7f020030
			public const int common_plus_signin_btn_text_dark_normal = 2130837552;
			
			// aapt resource value: 0x7f020031
			public const int common_plus_signin_btn_text_dark_pressed = 2130837553;
			
			// aapt resource value: 0x7f020032
			public const int common_plus_signin_btn_text_light = 2130837554;
			
			// aapt resource value: 0x7f020033
			public const int common_plus_signin_btn_text_light_disabled = 2130837555;
			
			// aapt resource value: 0x7f020034
			public const int common_plus_signin_btn_text_light_focused = 2130837556;
			
			// aapt resource value: 0x7f020035
			public const int common_plus_signin_btn_text_light_normal = 2130837557;
			
			// aapt resource value: 0x7f020036
			public const int common_plus_signin_btn_text_light_pressed = 2130837558;
			
			// aapt resource value: 0x7f020037
			public const int deletebutton = 2130837559;
			
			// aapt resource value: 0x7f020038
			public const int fakebutton = 2130837560;
			
			// aapt resource value: 0x7f0200a4
			public const int finishquestionbubble = 2130837668;
			
			// aapt resource value: 0x7f020039
			public const int flashbuttonshadow = 2130837561;
			
			// aapt resource value: 0x7f02003a
			public const int fliphbutton = 2130837562;
			
			// aapt resource value: 0x7f02003b
			public const int flipvbutton = 2130837563;
			
			// aapt resource value: 0x7f0200a5
			public const int gradiant_gray_border_top = 2130837669;
			
			// aapt resource value: 0x7f0200a6
			public const int gradiant_gray_border_topsel = 2130837670;
			
			// aapt resource value: 0x7f02003c
			public const int groundoverlay = 2130837564;
			
			// aapt resource value: 0x7f02003d
			public const int groundoverlayt = 2130837565;
			
			// aapt resource value: 0x7f02003e
			public const int header = 2130837566;
			
			// aapt resource value: 0x7f0200a7
			public const int header0 = 2130837671;
			
			// aapt resource value: 0x7f0200a8
			public const int HeaderBackGammel = 2130837672;
			
			// aapt resource value: 0x7f0200a9
			public const int header_without_symbol = 2130837673;
			
			// aapt resource value: 0x7f02003f
			public const int Icon = 2130837567;
			
			// aapt resource value: 0x7f0200aa
			public const int icon_white = 2130837674;
			
			// aapt resource value: 0x7f020040
			public const int iconcamera = 2130837568;
			
			// aapt resource value: 0x7f020041
			public const int iconinfo = 2130837569;
			
			// aapt resource value: 0x7f020042
			public const int iconqrcode = 2130837570;
			
			// aapt resource value: 0x7f020043
			public const int iconquestion = 2130837571;
			
			// aapt resource value: 0x7f020044
			public const int icontimer = 2130837572;
			
			// aapt resource value: 0x7f020045
			public const int iconvideo = 2130837573;
			
			// aapt resource value: 0x7f0200ab
			public const int img13LocationsIcon = 2130837675;
			
			// aapt resource value: 0x7f0200ac
			public const int img14 = 2130837676;
			
			// aapt resource value: 0x7f0200ad
			public const int img18MessagesIcon = 2130837677;
			
			// aapt resource value: 0x7f0200ae
			public const int img18MessagesIconNew = 2130837678;
			
			// aapt resource value: 0x7f0200af
			public const int img2LocationsIcon = 2130837679;
			
			// aapt resource value: 0x7f0200b0
			public const int img3LocationsMapIcon = 2130837680;
			
			// aapt resource value: 0x7f0200b1
			public const int img4ManualIcon = 2130837681;
			
			// aapt resource value: 0x7f0200b2
			public const int joker_wide = 2130837682;
			
			// aapt resource value: 0x7f020046
			public const int jokerbutton = 2130837574;
			
			// aapt resource value: 0x7f020047
			public const int jokerbuttons = 2130837575;
			
			// aapt resource value: 0x7f020048
			public const int jokerstamp = 2130837576;
			
			// aapt resource value: 0x7f020049
			public const int keyboardbutton = 2130837577;
			
			// aapt resource value: 0x7f0200b3
			public const int kpa1 = 2130837683;
			
			// aapt resource value: 0x7f02004a
			public const int LocationCircle = 2130837578;
			
			// aapt resource value: 0x7f02004b
			public const int locationsbutton = 2130837579;
			
			// aapt resource value: 0x7f02004c
			public const int manualbutton = 2130837580;
			
			// aapt resource value: 0x7f02004d
			public const int mapbutton = 2130837581;
			
			// aapt resource value: 0x7f02004e
			public const int mapmarker = 2130837582;
			
			// aapt resource value: 0x7f02004f
			public const int mapmarkerred = 2130837583;
			
			// aapt resource value: 0x7f020050
			public const int marker_alien = 2130837584;
			
			// aapt resource value: 0x7f020051
			public const int marker_duivel = 2130837585;
			
			// aapt resource value: 0x7f020052
			public const int marker_homer = 2130837586;
			
			// aapt resource value: 0x7f020053
			public const int marker_kuifje = 2130837587;
			
			// aapt resource value: 0x7f020054
			public const int marker_muppet = 2130837588;
			
			// aapt resource value: 0x7f020055
			public const int marker_pinguin = 2130837589;
			
			// aapt resource value: 0x7f020056
			public const int marker_playmobil = 2130837590;
			
			// aapt resource value: 0x7f020057
			public const int marker_pmman = 2130837591;
			
			// aapt resource value: 0x7f020058
			public const int marker_pmvrouw = 2130837592;
			
			// aapt resource value: 0x7f020059
			public const int marker_pokemon = 2130837593;
			
			// aapt resource value: 0x7f02005a
			public const int marker_politie = 2130837594;
			
			// aapt resource value: 0x7f02005b
			public const int marker_shrek = 2130837595;
			
			// aapt resource value: 0x7f02005c
			public const int marker_smurf = 2130837596;
			
			// aapt resource value: 0x7f02005d
			public const int microphone = 2130837597;
			
			// aapt resource value: 0x7f02005e
			public const int microphoneon = 2130837598;
			
			// aapt resource value: 0x7f02005f
			public const int moviebutton = 2130837599;
			
			// aapt resource value: 0x7f020060
			public const int msgbutton = 2130837600;
			
			// aapt resource value: 0x7f020061
			public const int msgnewbutton = 2130837601;
			
			// aapt resource value: 0x7f020062
			public const int murderer_mod = 2130837602;
			
			// aapt resource value: 0x7f020063
			public const int nextbutton = 2130837603;
			
			// aapt resource value: 0x7f020064
			public const int photobuttonpng = 2130837604;
			
			// aapt resource value: 0x7f020065
			public const int places_ic_clear = 2130837605;
			
			// aapt resource value: 0x7f020066
			public const int places_ic_search = 2130837606;
			
			// aapt resource value: 0x7f020067
			public const int playericon = 2130837607;
			
			// aapt resource value: 0x7f020068
			public const int powered_by_google_dark = 2130837608;
			
			// aapt resource value: 0x7f020069
			public const int powered_by_google_light = 2130837609;
			
			// aapt resource value: 0x7f02006a
			public const int progressbar = 2130837610;
			
			// aapt resource value: 0x7f0200b4
			public const int qr = 2130837684;
			
			// aapt resource value: 0x7f02006b
			public const int qrbutton = 2130837611;
			
			// aapt resource value: 0x7f0200b5
			public const int rmk = 2130837685;
			
			// aapt resource value: 0x7f02006c
			public const int rotateleftbutton = 2130837612;
			
			// aapt resource value: 0x7f02006d
			public const int rotaterightbutton = 2130837613;
			
			// aapt resource value: 0x7f02006e
			public const int savebutton = 2130837614;
			
			// aapt resource value: 0x7f02006f
			public const int sendbutton = 2130837615;
			
			// aapt resource value: 0x7f020070
			public const int settingsbutton = 2130837616;
			
			// aapt resource value: 0x7f020071
			public const int sherlock1 = 2130837617;
			
			// aapt resource value: 0x7f020072
			public const int sherlock2 = 2130837618;
			
			// aapt resource value: 0x7f020073
			public const int sherlock3 = 2130837619;
			
			// aapt resource value: 0x7f020074
			public const int sherlock4 = 2130837620;
			
			// aapt resource value: 0x7f020075
			public const int sherlock5 = 2130837621;
			
			// aapt resource value: 0x7f0200b6
			public const int sherlock_silhouette2 = 2130837686;
			
			// aapt resource value: 0x7f0200b7
			public const int shinytitle = 2130837687;
			
			// aapt resource value: 0x7f020076
			public const int skipbutton = 2130837622;
			
			// aapt resource value: 0x7f020077
			public const int skipbuttonsmall = 2130837623;
			
			// aapt resource value: 0x7f020078
			public const int soundbutton = 2130837624;
			
			// aapt resource value: 0x7f020079
			public const int starbutton = 2130837625;
			
			// aapt resource value: 0x7f02007a
			public const int starticon = 2130837626;
			
			// aapt resource value: 0x7f0200b8
			public const int text_ballon_10_1080x520 = 2130837688;
			
			// aapt resource value: 0x7f0200b9
			public const int text_ballon_1_1080x363 = 2130837689;
			
			// aapt resource value: 0x7f0200ba
			public const int text_ballon_4_1080x768 = 2130837690;
			
			// aapt resource value: 0x7f0200bb
			public const int text_ballon_6_1080x767 = 2130837691;
			
			// aapt resource value: 0x7f0200bc
			public const int text_ballon_9_1080x520 = 2130837692;
			
			// aapt resource value: 0x7f0200bd
			public const int text_square_1_1080x567 = 2130837693;
			
			// aapt resource value: 0x7f02007b
			public const int textballoon = 2130837627;
			
			// aapt resource value: 0x7f02007c
			public const int textballoon2 = 2130837628;
			
			// aapt resource value: 0x7f02007d
			public const int textballoon2mirror = 2130837629;
			
			// aapt resource value: 0x7f02007e
			public const int textballoonflip = 2130837630;
			
			// aapt resource value: 0x7f02007f
			public const int textballoonmirror = 2130837631;
			
			// aapt resource value: 0x7f020080
			public const int textballoonmirrorflip = 2130837632;
			
			// aapt resource value: 0x7f020081
			public const int textboard = 2130837633;
			
			// aapt resource value: 0x7f020082
			public const int textboard2 = 2130837634;
			
			// aapt resource value: 0x7f020083
			public const int textboard3 = 2130837635;
			
			// aapt resource value: 0x7f020084
			public const int texttransparent = 2130837636;
			
			// aapt resource value: 0x7f020085
			public const int texttransparentexample = 2130837637;
			
			// aapt resource value: 0x7f020086
			public const int timerbutton = 2130837638;
			
			// aapt resource value: 0x7f020087
			public const int tofrontbutton = 2130837639;
			
			// aapt resource value: 0x7f0200be
			public const int UIlogoHandler = 2130837694;
			
			// aapt resource value: 0x7f020088
			public const int videobutton = 2130837640;
			
			// aapt resource value: 0x7f020089
			public const int videobuttonshadow = 2130837641;
			
			// aapt resource value: 0x7f02008a
			public const int videostopshadow = 2130837642;
			
			// aapt resource value: 0x7f02008b
			public const int wit1 = 2130837643;
			
			// aapt resource value: 0x7f02008c
			public const int wit2 = 2130837644;
			
			// aapt resource value: 0x7f02008d
			public const int wit3 = 2130837645;
			
			// aapt resource value: 0x7f02008e
			public const int wit4 = 2130837646;
			
			// aapt resource value: 0x7f02008f
			public const int wit5 = 2130837647;
			
			// aapt resource value: 0x7f020090
			public const int wit6 = 2130837648;
			
			// aapt resource value: 0x7f020091
			public const int wron80 = 2130837649;
			
			// aapt resource value: 0x7f020092
			public const int wrpnf1 = 2130837650;
			
			// aapt resource value: 0x7f020093
			public const int wrpnf2 = 2130837651;
			
			// aapt resource value: 0x7f020094
			public const int wrpnf3 = 2130837652;
			
			// aapt resource value: 0x7f020095
			public const int wrpnf4 = 2130837653;
			
			// aapt resource value: 0x7f020096
			public const int wrpnf5 = 2130837654;
			
			// aapt resource value: 0x7f020097
			public const int wrpnm1 = 2130837655;
			
			// aapt resource value: 0x7f020098
			public const int wrpnm2 = 2130837656;
			
			// aapt resource value: 0x7f020099
			public const int wrpnm3 = 2130837657;
			
			// aapt resource value: 0x7f02009a
			public const int wrpnm4 = 2130837658;
			
			// aapt resource value: 0x7f02009b
			public const int wrpnm5 = 2130837659;
			
			// aapt resource value: 0x7f02009c
			public const int zoominbutton = 2130837660;
			
			// aapt resource value: 0x7f02009d
			public const int zoomoutbutton = 2130837661;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public class Id {
			
			// aapt resource value: 0x7f0a0090
			public const int activityMain = 2131361936;
			
			// aapt resource value: 0x7f0a0005
			public const int adjust_height = 2131361797;
			
			// aapt resource value: 0x7f0a0006
			public const int adjust_width = 2131361798;
			
			// aapt resource value: 0x7f0a0091
			public const int agreetxt = 2131361937;
			
			// aapt resource value: 0x7f0a0092
			public const int answer = 2131361938;
			
			// aapt resource value: 0x7f0a000a
			public const int auto = 2131361802;
			
			// aapt resource value: 0x7f0a0088
			public const int btnActions = 2131361928;
			
			// aapt resource value: 0x7f0a0046
			public const int btnBigger = 2131361862;
			
			// aapt resource value: 0x7f0a0029
			public const int btnCancel = 2131361833;
			
			// aapt resource value: 0x7f0a003b
			public const int btnContinue = 2131361851;
			
			// aapt resource value: 0x7f0a004d
			public const int btnCreate = 2131361869;
			
			// aapt resource value: 0x7f0a0045
			public const int btnDelete = 2131361861;
			
			// aapt resource value: 0x7f0a0093
			public const int btnDeleteMedia = 2131361939;
			
			// aapt resource value: 0x7f0a0094
			public const int btnEditClientKey = 2131361940;
			
			// aapt resource value: 0x7f0a0095
			public const int btnErrorContinue = 2131361941;
			
			// aapt resource value: 0x7f0a0096
			public const int btnErrorRetry = 2131361942;
			
			// aapt resource value: 0x7f0a004a
			public const int btnFlipHorizontal = 2131361866;
			
			// aapt resource value: 0x7f0a004b
			public const int btnFlipVertical = 2131361867;
			
			// aapt resource value: 0x7f0a0097
			public const int btnFlipX = 2131361943;
			
			// aapt resource value: 0x7f0a0098
			public const int btnFlipY = 2131361944;
			
			// aapt resource value: 0x7f0a0099
			public const int btnGetGame = 2131361945;
			
			// aapt resource value: 0x7f0a005b
			public const int btnJoker = 2131361883;
			
			// aapt resource value: 0x7f0a0039
			public const int btnLogin = 2131361849;
			
			// aapt resource value: 0x7f0a009a
			public const int btnMediaUpload = 2131361946;
			
			// aapt resource value: 0x7f0a00ec
			public const int btnMic = 2131362028;
			
			// aapt resource value: 0x7f0a009b
			public const int btnNameClose = 2131361947;
			
			// aapt resource value: 0x7f0a009c
			public const int btnNameContinue = 2131361948;
			
			// aapt resource value: 0x7f0a002a
			public const int btnOk = 2131361834;
			
			// aapt resource value: 0x7f0a009d
			public const int btnOpenMediaFolder = 2131361949;
			
			// aapt resource value: 0x7f0a009e
			public const int btnPinCode = 2131361950;
			
			// aapt resource value: 0x7f0a009f
			public const int btnRemove = 2131361951;
			
			// aapt resource value: 0x7f0a0080
			public const int btnResetGame = 2131361920;
			
			// aapt resource value: 0x7f0a0084
			public const int btnResetMedia = 2131361924;
			
			// aapt resource value: 0x7f0a00a0
			public const int btnRestartGame = 2131361952;
			
			// aapt resource value: 0x7f0a003a
			public const int btnRetry = 2131361850;
			
			// aapt resource value: 0x7f0a0049
			public const int btnRotateLeft = 2131361865;
			
			// aapt resource value: 0x7f0a0048
			public const int btnRotateRight = 2131361864;
			
			// aapt resource value: 0x7f0a0072
			public const int btnSend = 2131361906;
			
			// aapt resource value: 0x7f0a003c
			public const int btnSetKey = 2131361852;
			
			// aapt resource value: 0x7f0a0047
			public const int btnSmaller = 2131361863;
			
			// aapt resource value: 0x7f0a00a1
			public const int btnStopPicture = 2131361953;
			
			// aapt resource value: 0x7f0a008d
			public const int btnStopVideo = 2131361933;
			
			// aapt resource value: 0x7f0a002c
			public const int btnSwitchCamera = 2131361836;
			
			// aapt resource value: 0x7f0a002d
			public const int btnSwitchFlash = 2131361837;
			
			// aapt resource value: 0x7f0a002b
			public const int btnTakePicture = 2131361835;
			
			// aapt resource value: 0x7f0a004c
			public const int btnToFront = 2131361868;
			
			// aapt resource value: 0x7f0a0065
			public const int btnUploadMedia = 2131361893;
			
			// aapt resource value: 0x7f0a0085
			public const int btnViewPhotos = 2131361925;
			
			// aapt resource value: 0x7f0a00a2
			public const int btnZoomIn = 2131361954;
			
			// aapt resource value: 0x7f0a00a3
			public const int btnZoomOut = 2131361955;
			
			// aapt resource value: 0x7f0a00a4
			public const int button1 = 2131361956;
			
			// aapt resource value: 0x7f0a0083
			public const int chkHighAccuracy = 2131361923;
			
			// aapt resource value: 0x7f0a0082
			public const int chkMock = 2131361922;
			
			// aapt resource value: 0x7f0a008f
			public const int contentFrame = 2131361935;
			
			// aapt resource value: 0x7f0a00a5
			public const int correctContainer = 2131361957;
			
			// aapt resource value: 0x7f0a000b
			public const int dark = 2131361803;
			
			// aapt resource value: 0x7f0a0014
			public const int etAnswer = 2131361812;
			
			// aapt resource value: 0x7f0a00a6
			public const int fragmentContainer = 2131361958;
			
			// aapt resource value: 0x7f0a0068
			public const int fragment_container = 2131361896;
			
			// aapt resource value: 0x7f0a00a7
			public const int header = 2131361959;
			
			// aapt resource value: 0x7f0a0000
			public const int hybrid = 2131361792;
			
			// aapt resource value: 0x7f0a0007
			public const int icon_only = 2131361799;
			
			// aapt resource value: 0x7f0a00a8
			public const int imageViewQ = 2131361960;
			
			// aapt resource value: 0x7f0a00a9
			public const int imgClockIcon = 2131361961;
			
			// aapt resource value: 0x7f0a0067
			public const int imgHeader = 2131361895;
			
			// aapt resource value: 0x7f0a0058
			public const int imgInfo = 2131361880;
			
			// aapt resource value: 0x7f0a007d
			public const int imgJoker = 2131361917;
			
			// aapt resource value: 0x7f0a00aa
			public const int imgLimit = 2131361962;
			
			// aapt resource value: 0x7f0a0010
			public const int imgMedia = 2131361808;
			
			// aapt resource value: 0x7f0a0059
			public const int imgPhoto = 2131361881;
			
			// aapt resource value: 0x7f0a004e
			public const int imgPhotoEdit = 2131361870;
			
			// aapt resource value: 0x7f0a0011
			public const int imgPlaySound = 2131361809;
			
			// aapt resource value: 0x7f0a0017
			public const int imgPlayVideo = 2131361815;
			
			// aapt resource value: 0x7f0a00ab
			public const int imgPlayerIcon = 2131361963;
			
			// aapt resource value: 0x7f0a0056
			public const int imgQr = 2131361878;
			
			// aapt resource value: 0x7f0a00ac
			public const int imgQrCode = 2131361964;
			
			// aapt resource value: 0x7f0a0057
			public const int imgQuestion = 2131361879;
			
			// aapt resource value: 0x7f0a0032
			public const int imgRecordSound = 2131361842;
			
			// aapt resource value: 0x7f0a0016
			public const int imgSend = 2131361814;
			
			// aapt resource value: 0x7f0a00ad
			public const int imgSkip = 2131361965;
			
			// aapt resource value: 0x7f0a005c
			public const int imgSkipLocation = 2131361884;
			
			// aapt resource value: 0x7f0a0023
			public const int imgSkipQr = 2131361827;
			
			// aapt resource value: 0x7f0a00ae
			public const int imgSound = 2131361966;
			
			// aapt resource value: 0x7f0a008a
			public const int imgSpinner = 2131361930;
			
			// aapt resource value: 0x7f0a0020
			public const int imgTakePhoto = 2131361824;
			
			// aapt resource value: 0x7f0a0021
			public const int imgTakeQr = 2131361825;
			
			// aapt resource value: 0x7f0a0055
			public const int imgTimer = 2131361877;
			
			// aapt resource value: 0x7f0a001a
			public const int imgTimerButton = 2131361818;
			
			// aapt resource value: 0x7f0a0022
			public const int imgTypeCode = 2131361826;
			
			// aapt resource value: 0x7f0a005a
			public const int imgVideo = 2131361882;
			
			// aapt resource value: 0x7f0a007e
			public const int jokerNr = 2131361918;
			
			// aapt resource value: 0x7f0a0089
			public const int layActions = 2131361929;
			
			// aapt resource value: 0x7f0a005d
			public const int layLocationsl = 2131361885;
			
			// aapt resource value: 0x7f0a00af
			public const int ldIcons = 2131361967;
			
			// aapt resource value: 0x7f0a00b0
			public const int ldJocker = 2131361968;
			
			// aapt resource value: 0x7f0a00b1
			public const int ldNavOutsiderLeft = 2131361969;
			
			// aapt resource value: 0x7f0a000c
			public const int light = 2131361804;
			
			// aapt resource value: 0x7f0a0015
			public const int linearLayout1 = 2131361813;
			
			// aapt resource value: 0x7f0a0044
			public const int llActions = 2131361860;
			
			// aapt resource value: 0x7f0a0028
			public const int llButtons = 2131361832;
			
			// aapt resource value: 0x7f0a00b2
			public const int llErr = 2131361970;
			
			// aapt resource value: 0x7f0a005e
			public const int llHeader = 2131361886;
			
			// aapt resource value: 0x7f0a005f
			public const int llHeaderTop = 2131361887;
			
			// aapt resource value: 0x7f0a0063
			public const int llHeaderUpload = 2131361891;
			
			// aapt resource value: 0x7f0a0054
			public const int llIcons = 2131361876;
			
			// aapt resource value: 0x7f0a0051
			public const int llLocNr = 2131361873;
			
			// aapt resource value: 0x7f0a0052
			public const int llLocTexts = 2131361874;
			
			// aapt resource value: 0x7f0a007f
			public const int llLogin = 2131361919;
			
			// aapt resource value: 0x7f0a0086
			public const int llMain = 2131361926;
			
			// aapt resource value: 0x7f0a0071
			public const int llMessages = 2131361905;
			
			// aapt resource value: 0x7f0a0043
			public const int llPhotoElements = 2131361859;
			
			// aapt resource value: 0x7f0a00b3
			public const int llSelectUsernameCode = 2131361971;
			
			// aapt resource value: 0x7f0a0031
			public const int llSettings = 2131361841;
			
			// aapt resource value: 0x7f0a002f
			public const int llSettingsLogin = 2131361839;
			
			// aapt resource value: 0x7f0a003d
			public const int llTeamName = 2131361853;
			
			// aapt resource value: 0x7f0a00b4
			public const int llUploadMedia = 2131361972;
			
			// aapt resource value: 0x7f0a00b5
			public const int loader = 2131361973;
			
			// aapt resource value: 0x7f0a0053
			public const int locationDistText = 2131361875;
			
			// aapt resource value: 0x7f0a001c
			public const int locationName = 2131361820;
			
			// aapt resource value: 0x7f0a00b6
			public const int locationNavActions = 2131361974;
			
			// aapt resource value: 0x7f0a0087
			public const int locationTime = 2131361927;
			
			// aapt resource value: 0x7f0a001b
			public const int locationView = 2131361819;
			
			// aapt resource value: 0x7f0a00b7
			public const int locationView1 = 2131361975;
			
			// aapt resource value: 0x7f0a00b8
			public const int location_description = 2131361976;
			
			// aapt resource value: 0x7f0a00b9
			public const int location_name = 2131361977;
			
			// aapt resource value: 0x7f0a00ba
			public const int location_parent_button = 2131361978;
			
			// aapt resource value: 0x7f0a00bb
			public const int location_view = 2131361979;
			
			// aapt resource value: 0x7f0a00bc
			public const int locationmapFragment = 2131361980;
			
			// aapt resource value: 0x7f0a00bd
			public const int mainLayout = 2131361981;
			
			// aapt resource value: 0x7f0a006c
			public const int mapGoogle = 2131361900;
			
			// aapt resource value: 0x7f0a006b
			public const int mapLinLay = 2131361899;
			
			// aapt resource value: 0x7f0a00be
			public const int mc = 2131361982;
			
			// aapt resource value: 0x7f0a00bf
			public const int mp3 = 2131361983;
			
			// aapt resource value: 0x7f0a00c0
			public const int nfcView = 2131361984;
			
			// aapt resource value: 0x7f0a0001
			public const int none = 2131361793;
			
			// aapt resource value: 0x7f0a0002
			public const int normal = 2131361794;
			
			// aapt resource value: 0x7f0a00c1
			public const int okImage = 2131361985;
			
			// aapt resource value: 0x7f0a00c2
			public const int photoView = 2131361986;
			
			// aapt resource value: 0x7f0a0076
			public const int place_autocomplete_clear_button = 2131361910;
			
			// aapt resource value: 0x7f0a0078
			public const int place_autocomplete_powered_by_google = 2131361912;
			
			// aapt resource value: 0x7f0a007a
			public const int place_autocomplete_prediction_primary_text = 2131361914;
			
			// aapt resource value: 0x7f0a007b
			public const int place_autocomplete_prediction_secondary_text = 2131361915;
			
			// aapt resource value: 0x7f0a0079
			public const int place_autocomplete_progress = 2131361913;
			
			// aapt resource value: 0x7f0a0074
			public const int place_autocomplete_search_button = 2131361908;
			
			// aapt resource value: 0x7f0a0075
			public const int place_autocomplete_search_input = 2131361909;
			
			// aapt resource value: 0x7f0a0077
			public const int place_autocomplete_separator = 2131361911;
			
			// aapt resource value: 0x7f0a0035
			public const int progDownload = 2131361845;
			
			// aapt resource value: 0x7f0a0066
			public const int progUpload = 2131361894;
			
			// aapt resource value: 0x7f0a00c3
			public const int progressUploadMedia = 2131361987;
			
			// aapt resource value: 0x7f0a0073
			public const int rbAnswer = 2131361907;
			
			// aapt resource value: 0x7f0a0024
			public const int relFull = 2131361828;
			
			// aapt resource value: 0x7f0a007c
			public const int relJoker = 2131361916;
			
			// aapt resource value: 0x7f0a0069
			public const int relMainContent = 2131361897;
			
			// aapt resource value: 0x7f0a0025
			public const int relPhoto = 2131361829;
			
			// aapt resource value: 0x7f0a0013
			public const int rgAnswers = 2131361811;
			
			// aapt resource value: 0x7f0a0003
			public const int satellite = 2131361795;
			
			// aapt resource value: 0x7f0a00c4
			public const int scanQR = 2131361988;
			
			// aapt resource value: 0x7f0a002e
			public const int scrollLocations = 2131361838;
			
			// aapt resource value: 0x7f0a000d
			public const int scrollMessages = 2131361805;
			
			// aapt resource value: 0x7f0a00c5
			public const int scrollSettings = 2131361989;
			
			// aapt resource value: 0x7f0a0042
			public const int spinIcon = 2131361858;
			
			// aapt resource value: 0x7f0a00c6
			public const int spinIcons = 2131361990;
			
			// aapt resource value: 0x7f0a0008
			public const int standard = 2131361800;
			
			// aapt resource value: 0x7f0a00c7
			public const int svLocations = 2131361991;
			
			// aapt resource value: 0x7f0a00c8
			public const int svLocs = 2131361992;
			
			// aapt resource value: 0x7f0a00c9
			public const int switchCamera = 2131361993;
			
			// aapt resource value: 0x7f0a00ca
			public const int switchFlash = 2131361994;
			
			// aapt resource value: 0x7f0a0004
			public const int terrain = 2131361796;
			
			// aapt resource value: 0x7f0a00cb
			public const int textInstr = 2131361995;
			
			// aapt resource value: 0x7f0a00cc
			public const int textText = 2131361996;
			
			// aapt resource value: 0x7f0a00cd
			public const int textTitle = 2131361997;
			
			// aapt resource value: 0x7f0a004f
			public const int textView = 2131361871;
			
			// aapt resource value: 0x7f0a00ce
			public const int textView6 = 2131361998;
			
			// aapt resource value: 0x7f0a00cf
			public const int textView8 = 2131361999;
			
			// aapt resource value: 0x7f0a00d0
			public const int textViewQ = 2131362000;
			
			// aapt resource value: 0x7f0a0026
			public const int textureCamera = 2131361830;
			
			// aapt resource value: 0x7f0a0027
			public const int texturePhoto = 2131361831;
			
			// aapt resource value: 0x7f0a008b
			public const int textureVideo = 2131361931;
			
			// aapt resource value: 0x7f0a00d1
			public const int textureView = 2131362001;
			
			// aapt resource value: 0x7f0a00d2
			public const int timeView = 2131362002;
			
			// aapt resource value: 0x7f0a00d3
			public const int Title = 2131362003;
			
			// aapt resource value: 0x7f0a00d4
			public const int tvClientKey = 2131362004;
			
			// aapt resource value: 0x7f0a00d5
			public const int tvDone = 2131362005;
			
			// aapt resource value: 0x7f0a00d6
			public const int tvJockers = 2131362006;
			
			// aapt resource value: 0x7f0a00d7
			public const int tvLocationsHeader = 2131362007;
			
			// aapt resource value: 0x7f0a00d8
			public const int tvMessage = 2131362008;
			
			// aapt resource value: 0x7f0a00d9
			public const int tvMessageTime = 2131362009;
			
			// aapt resource value: 0x7f0a00da
			public const int tvMessageTitle = 2131362010;
			
			// aapt resource value: 0x7f0a00db
			public const int tvNavOutsiderTitle = 2131362011;
			
			// aapt resource value: 0x7f0a00dc
			public const int tvNavOutsiderTitlex = 2131362012;
			
			// aapt resource value: 0x7f0a00dd
			public const int tvTimer = 2131362013;
			
			// aapt resource value: 0x7f0a0050
			public const int txtBalloonText = 2131361872;
			
			// aapt resource value: 0x7f0a0081
			public const int txtClientKey = 2131361921;
			
			// aapt resource value: 0x7f0a0038
			public const int txtCode = 2131361848;
			
			// aapt resource value: 0x7f0a001f
			public const int txtCodeDescription = 2131361823;
			
			// aapt resource value: 0x7f0a00de
			public const int txtDl = 2131362014;
			
			// aapt resource value: 0x7f0a0034
			public const int txtDownload = 2131361844;
			
			// aapt resource value: 0x7f0a00df
			public const int txtErr = 2131362015;
			
			// aapt resource value: 0x7f0a0036
			public const int txtError = 2131361846;
			
			// aapt resource value: 0x7f0a0037
			public const int txtGameCode = 2131361847;
			
			// aapt resource value: 0x7f0a003e
			public const int txtGameName = 2131361854;
			
			// aapt resource value: 0x7f0a0062
			public const int txtHeader = 2131361890;
			
			// aapt resource value: 0x7f0a0060
			public const int txtHeaderRight = 2131361888;
			
			// aapt resource value: 0x7f0a006f
			public const int txtMessage = 2131361903;
			
			// aapt resource value: 0x7f0a006d
			public const int txtMessageDate = 2131361901;
			
			// aapt resource value: 0x7f0a006e
			public const int txtMessageTitle = 2131361902;
			
			// aapt resource value: 0x7f0a00e0
			public const int txtNameDesc = 2131362016;
			
			// aapt resource value: 0x7f0a0033
			public const int txtNrChats = 2131361843;
			
			// aapt resource value: 0x7f0a001d
			public const int txtPhoto = 2131361821;
			
			// aapt resource value: 0x7f0a001e
			public const int txtPhotoDescription = 2131361822;
			
			// aapt resource value: 0x7f0a0012
			public const int txtQuestion = 2131361810;
			
			// aapt resource value: 0x7f0a0018
			public const int txtQuestionDescription = 2131361816;
			
			// aapt resource value: 0x7f0a000f
			public const int txtQuestionInfo = 2131361807;
			
			// aapt resource value: 0x7f0a0061
			public const int txtScore = 2131361889;
			
			// aapt resource value: 0x7f0a00e1
			public const int txtSelectUsernameCode = 2131362017;
			
			// aapt resource value: 0x7f0a0030
			public const int txtSettings = 2131361840;
			
			// aapt resource value: 0x7f0a0019
			public const int txtStartTimer = 2131361817;
			
			// aapt resource value: 0x7f0a0041
			public const int txtTeamIconDesc = 2131361857;
			
			// aapt resource value: 0x7f0a0040
			public const int txtTeamName = 2131361856;
			
			// aapt resource value: 0x7f0a003f
			public const int txtTeamNameDesc = 2131361855;
			
			// aapt resource value: 0x7f0a00e2
			public const int txtTime = 2131362018;
			
			// aapt resource value: 0x7f0a008c
			public const int txtTimeDisplay = 2131361932;
			
			// aapt resource value: 0x7f0a00e3
			public const int txtTimeRight = 2131362019;
			
			// aapt resource value: 0x7f0a0064
			public const int txtUpload = 2131361892;
			
			// aapt resource value: 0x7f0a00e4
			public const int txtname = 2131362020;
			
			// aapt resource value: 0x7f0a00e5
			public const int txtnametext = 2131362021;
			
			// aapt resource value: 0x7f0a00e6
			public const int txtupload = 2131362022;
			
			// aapt resource value: 0x7f0a00e7
			public const int vid = 2131362023;
			
			// aapt resource value: 0x7f0a008e
			public const int vidView = 2131361934;
			
			// aapt resource value: 0x7f0a00e8
			public const int videoView = 2131362024;
			
			// aapt resource value: 0x7f0a00e9
			public const int webView = 2131362025;
			
			// aapt resource value: 0x7f0a00ea
			public const int webviewHtml = 2131362026;
			
			// aapt resource value: 0x7f0a00eb
			public const int webviewManual = 2131362027;
			
			// aapt resource value: 0x7f0a0009
			public const int wide = 2131361801;
			
			// aapt resource value: 0x7f0a000e
			public const int wvHtml = 2131361806;
			
			// aapt resource value: 0x7f0a006a
			public const int wvManual = 2131361898;
			
			// aapt resource value: 0x7f0a0070
			public const int wvMessage = 2131361904;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Integer {
			
			// aapt resource value: 0x7f080000
			public const int google_play_services_version = 2131230720;
			
			static Integer() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer() {
			}
		}
		
		public class Layout {
			
			// aapt resource value: 0x7f030022
			public const int action = 2130903074;
			
			// aapt resource value: 0x7f030000
			public const int ActionHtml = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int ActionInfoQuestion = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int ActionQuestion = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int ActionStartTimer = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int ActionTakeCode = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int ActionTakePhoto = 2130903045;
			
			// aapt resource value: 0x7f030006
			public const int ActionTakeVideo = 2130903046;
			
			// aapt resource value: 0x7f030023
			public const int ActivityAction = 2130903075;
			
			// aapt resource value: 0x7f030024
			public const int base_actions_item = 2130903076;
			
			// aapt resource value: 0x7f030007
			public const int Camera = 2130903047;
			
			// aapt resource value: 0x7f030025
			public const int CameraActivity = 2130903077;
			
			// aapt resource value: 0x7f030008
			public const int Chat = 2130903048;
			
			// aapt resource value: 0x7f030009
			public const int DownloadGame = 2130903049;
			
			// aapt resource value: 0x7f03000a
			public const int EditPhoto = 2130903050;
			
			// aapt resource value: 0x7f03000b
			public const int EditPhotoLandscape = 2130903051;
			
			// aapt resource value: 0x7f03000c
			public const int EnterBalloonText = 2130903052;
			
			// aapt resource value: 0x7f03000d
			public const int HeaderCustomView = 2130903053;
			
			// aapt resource value: 0x7f030026
			public const int Html = 2130903078;
			
			// aapt resource value: 0x7f030027
			public const int IconRow = 2130903079;
			
			// aapt resource value: 0x7f030028
			public const int IconSpinnerItem = 2130903080;
			
			// aapt resource value: 0x7f030029
			public const int InfoQuestion = 2130903081;
			
			// aapt resource value: 0x7f03002a
			public const int layout_settings = 2130903082;
			
			// aapt resource value: 0x7f03002b
			public const int layout_timer = 2130903083;
			
			// aapt resource value: 0x7f03002c
			public const int LoadGame = 2130903084;
			
			// aapt resource value: 0x7f03000e
			public const int LocationRow = 2130903054;
			
			// aapt resource value: 0x7f03000f
			public const int Locations = 2130903055;
			
			// aapt resource value: 0x7f03002d
			public const int LocationsHeader = 2130903085;
			
			// aapt resource value: 0x7f030010
			public const int Main = 2130903056;
			
			// aapt resource value: 0x7f030011
			public const int Manual = 2130903057;
			
			// aapt resource value: 0x7f03002e
			public const int manual = 2130903086;
			
			// aapt resource value: 0x7f030012
			public const int MapFragment = 2130903058;
			
			// aapt resource value: 0x7f03002f
			public const int mapfragment = 2130903087;
			
			// aapt resource value: 0x7f030013
			public const int MessageRow = 2130903059;
			
			// aapt resource value: 0x7f030014
			public const int Messages = 2130903060;
			
			// aapt resource value: 0x7f030030
			public const int messages = 2130903088;
			
			// aapt resource value: 0x7f030015
			public const int MultipleChoiceRow = 2130903061;
			
			// aapt resource value: 0x7f030031
			public const int my_layout = 2130903089;
			
			// aapt resource value: 0x7f030032
			public const int outsider = 2130903090;
			
			// aapt resource value: 0x7f030033
			public const int PhotoEdit = 2130903091;
			
			// aapt resource value: 0x7f030034
			public const int PhotoEditLand = 2130903092;
			
			// aapt resource value: 0x7f030016
			public const int place_autocomplete_fragment = 2130903062;
			
			// aapt resource value: 0x7f030017
			public const int place_autocomplete_item_powered_by_google = 2130903063;
			
			// aapt resource value: 0x7f030018
			public const int place_autocomplete_item_prediction = 2130903064;
			
			// aapt resource value: 0x7f030019
			public const int place_autocomplete_progress = 2130903065;
			
			// aapt resource value: 0x7f030035
			public const int QuestionTest = 2130903093;
			
			// aapt resource value: 0x7f030036
			public const int section_item = 2130903094;
			
			// aapt resource value: 0x7f03001a
			public const int SeparatorRow = 2130903066;
			
			// aapt resource value: 0x7f03001b
			public const int Settings = 2130903067;
			
			// aapt resource value: 0x7f03001c
			public const int ShowActions = 2130903068;
			
			// aapt resource value: 0x7f03001d
			public const int SpinnerRow = 2130903069;
			
			// aapt resource value: 0x7f030037
			public const int TextBalloonLayout = 2130903095;
			
			// aapt resource value: 0x7f030038
			public const int Video = 2130903096;
			
			// aapt resource value: 0x7f030039
			public const int video = 2130903097;
			
			// aapt resource value: 0x7f03001e
			public const int VideoCamera = 2130903070;
			
			// aapt resource value: 0x7f03003a
			public const int VideoRecordActivity = 2130903098;
			
			// aapt resource value: 0x7f03001f
			public const int VideoView = 2130903071;
			
			// aapt resource value: 0x7f03003b
			public const int WebViewLayout = 2130903099;
			
			// aapt resource value: 0x7f030020
			public const int zxingscanneractivitylayout = 2130903072;
			
			// aapt resource value: 0x7f030021
			public const int zxingscannerfragmentlayout = 2130903073;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class Mipmap {
			
			// aapt resource value: 0x7f0b0000
			public const int murderer = 2131427328;
			
			static Mipmap() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Mipmap() {
			}
		}
		
		public class Raw {
			
			// aapt resource value: 0x7f040000
			public const int ahh = 2130968576;
			
			// aapt resource value: 0x7f040001
			public const int alarm = 2130968577;
			
			// aapt resource value: 0x7f040002
			public const int CTU24 = 2130968578;
			
			// aapt resource value: 0x7f040003
			public const int deskbell2 = 2130968579;
			
			// aapt resource value: 0x7f040005
			public const int error = 2130968581;
			
			// aapt resource value: 0x7f040006
			public const int inrange = 2130968582;
			
			// aapt resource value: 0x7f040007
			public const int newmsg = 2130968583;
			
			// aapt resource value: 0x7f040008
			public const int ok = 2130968584;
			
			// aapt resource value: 0x7f040004
			public const int Yeah = 2130968580;
			
			static Raw() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw() {
			}
		}
		
		public class String {
			
			// aapt resource value: 0x7f070041
			public const int actionAlreadyCompleted = 2131165249;
			
			// aapt resource value: 0x7f070042
			public const int actionVideoDuration = 2131165250;
			
			// aapt resource value: 0x7f070043
			public const int alert_btn1 = 2131165251;
			
			// aapt resource value: 0x7f070044
			public const int alert_code_solved_correctly = 2131165252;
			
			// aapt resource value: 0x7f070045
			public const int alert_code_solved_wrongly = 2131165253;
			
			// aapt resource value: 0x7f070046
			public const int alert_code_solved_wrongly_message = 2131165254;
			
			// aapt resource value: 0x7f07003d
			public const int answerhint = 2131165245;
			
			// aapt resource value: 0x7f070021
			public const int app_name = 2131165217;
			
			// aapt resource value: 0x7f070047
			public const int askSkip = 2131165255;
			
			// aapt resource value: 0x7f070048
			public const int askSkipQuestion = 2131165256;
			
			// aapt resource value: 0x7f070049
			public const int askSkipQuestionTitle = 2131165257;
			
			// aapt resource value: 0x7f07004a
			public const int askSkipTitle = 2131165258;
			
			// aapt resource value: 0x7f070003
			public const int auth_google_play_services_client_facebook_display_name = 2131165187;
			
			// aapt resource value: 0x7f070002
			public const int auth_google_play_services_client_google_display_name = 2131165186;
			
			// aapt resource value: 0x7f07002d
			public const int bonusHeader = 2131165229;
			
			// aapt resource value: 0x7f070029
			public const int btnCancel = 2131165225;
			
			// aapt resource value: 0x7f070028
			public const int btnOk = 2131165224;
			
			// aapt resource value: 0x7f07002a
			public const int btnRetry = 2131165226;
			
			// aapt resource value: 0x7f07001a
			public const int common_google_play_services_api_unavailable_text = 2131165210;
			
			// aapt resource value: 0x7f07000c
			public const int common_google_play_services_enable_button = 2131165196;
			
			// aapt resource value: 0x7f07000b
			public const int common_google_play_services_enable_text = 2131165195;
			
			// aapt resource value: 0x7f07000a
			public const int common_google_play_services_enable_title = 2131165194;
			
			// aapt resource value: 0x7f070009
			public const int common_google_play_services_install_button = 2131165193;
			
			// aapt resource value: 0x7f070007
			public const int common_google_play_services_install_text_phone = 2131165191;
			
			// aapt resource value: 0x7f070008
			public const int common_google_play_services_install_text_tablet = 2131165192;
			
			// aapt resource value: 0x7f070006
			public const int common_google_play_services_install_title = 2131165190;
			
			// aapt resource value: 0x7f070015
			public const int common_google_play_services_invalid_account_text = 2131165205;
			
			// aapt resource value: 0x7f070014
			public const int common_google_play_services_invalid_account_title = 2131165204;
			
			// aapt resource value: 0x7f070013
			public const int common_google_play_services_network_error_text = 2131165203;
			
			// aapt resource value: 0x7f070012
			public const int common_google_play_services_network_error_title = 2131165202;
			
			// aapt resource value: 0x7f070005
			public const int common_google_play_services_notification_ticker = 2131165189;
			
			// aapt resource value: 0x7f07001e
			public const int common_google_play_services_restricted_profile_text = 2131165214;
			
			// aapt resource value: 0x7f07001d
			public const int common_google_play_services_restricted_profile_title = 2131165213;
			
			// aapt resource value: 0x7f07001c
			public const int common_google_play_services_sign_in_failed_text = 2131165212;
			
			// aapt resource value: 0x7f07001b
			public const int common_google_play_services_sign_in_failed_title = 2131165211;
			
			// aapt resource value: 0x7f070004
			public const int common_google_play_services_unknown_issue = 2131165188;
			
			// aapt resource value: 0x7f070017
			public const int common_google_play_services_unsupported_text = 2131165207;
			
			// aapt resource value: 0x7f070016
			public const int common_google_play_services_unsupported_title = 2131165206;
			
			// aapt resource value: 0x7f070018
			public const int common_google_play_services_update_button = 2131165208;
			
			// aapt resource value: 0x7f07000e
			public const int common_google_play_services_update_text = 2131165198;
			
			// aapt resource value: 0x7f07000d
			public const int common_google_play_services_update_title = 2131165197;
			
			// aapt resource value: 0x7f070011
			public const int common_google_play_services_updating_text = 2131165201;
			
			// aapt resource value: 0x7f070010
			public const int common_google_play_services_updating_title = 2131165200;
			
			// aapt resource value: 0x7f07000f
			public const int common_google_play_services_wear_update_text = 2131165199;
			
			// aapt resource value: 0x7f070019
			public const int common_open_on_phone = 2131165209;
			
			// aapt resource value: 0x7f07001f
			public const int common_signin_button_text = 2131165215;
			
			// aapt resource value: 0x7f070020
			public const int common_signin_button_text_long = 2131165216;
			
			// aapt resource value: 0x7f07004b
			public const int feedbackCorrectAnswerTop = 2131165259;
			
			// aapt resource value: 0x7f07004c
			public const int feedbackProvideAnswer = 2131165260;
			
			// aapt resource value: 0x7f07004d
			public const int feedbackTriesLeft = 2131165261;
			
			// aapt resource value: 0x7f07004e
			public const int feedbackUnlimitedTriesLeft = 2131165262;
			
			// aapt resource value: 0x7f07004f
			public const int feedbackWrongAnswerBottom = 2131165263;
			
			// aapt resource value: 0x7f070050
			public const int feedbackWrongAnswerBottomLose = 2131165264;
			
			// aapt resource value: 0x7f070051
			public const int gpsSetup = 2131165265;
			
			// aapt resource value: 0x7f070052
			public const int has_time = 2131165266;
			
			// aapt resource value: 0x7f070026
			public const int jokerQuestion = 2131165222;
			
			// aapt resource value: 0x7f070027
			public const int jokerTitle = 2131165223;
			
			// aapt resource value: 0x7f070053
			public const int lastChanceMsg = 2131165267;
			
			// aapt resource value: 0x7f070054
			public const int locAnswerMoreTime = 2131165268;
			
			// aapt resource value: 0x7f070055
			public const int locAnswerOk = 2131165269;
			
			// aapt resource value: 0x7f070056
			public const int locationAnswerAnswer = 2131165270;
			
			// aapt resource value: 0x7f070057
			public const int locationAnswerTitle = 2131165271;
			
			// aapt resource value: 0x7f07002b
			public const int locationsHeader = 2131165227;
			
			// aapt resource value: 0x7f070058
			public const int messages = 2131165272;
			
			// aapt resource value: 0x7f07002e
			public const int messagesHeader = 2131165230;
			
			// aapt resource value: 0x7f070059
			public const int no = 2131165273;
			
			// aapt resource value: 0x7f070023
			public const int outsiderCode = 2131165219;
			
			// aapt resource value: 0x7f070022
			public const int outsiderPhoto = 2131165218;
			
			// aapt resource value: 0x7f07003a
			public const int outsiderRightText = 2131165242;
			
			// aapt resource value: 0x7f07005a
			public const int outsider_done = 2131165274;
			
			// aapt resource value: 0x7f07005b
			public const int outsider_text1 = 2131165275;
			
			// aapt resource value: 0x7f07002c
			public const int outsidersHeader = 2131165228;
			
			// aapt resource value: 0x7f07005c
			public const int pct = 2131165276;
			
			// aapt resource value: 0x7f070001
			public const int place_autocomplete_clear_button = 2131165185;
			
			// aapt resource value: 0x7f070000
			public const int place_autocomplete_search_hint = 2131165184;
			
			// aapt resource value: 0x7f070024
			public const int qHeaderVideo = 2131165220;
			
			// aapt resource value: 0x7f070034
			public const int qRightMessage = 2131165236;
			
			// aapt resource value: 0x7f070036
			public const int qWrongMessage = 2131165238;
			
			// aapt resource value: 0x7f070035
			public const int qWrongMessagePoints = 2131165237;
			
			// aapt resource value: 0x7f07005d
			public const int qrActionInvalidDescription = 2131165277;
			
			// aapt resource value: 0x7f07005e
			public const int qrActionInvalidTitle = 2131165278;
			
			// aapt resource value: 0x7f07005f
			public const int qrActionValidDescription = 2131165279;
			
			// aapt resource value: 0x7f070060
			public const int qrActionValidTitle = 2131165280;
			
			// aapt resource value: 0x7f070032
			public const int qrAlreadyScanned = 2131165234;
			
			// aapt resource value: 0x7f070061
			public const int qrNotValid = 2131165281;
			
			// aapt resource value: 0x7f070033
			public const int qrRightText = 2131165235;
			
			// aapt resource value: 0x7f070031
			public const int qrRightTitle = 2131165233;
			
			// aapt resource value: 0x7f070030
			public const int qrWrongText = 2131165232;
			
			// aapt resource value: 0x7f07002f
			public const int qrWrongTitle = 2131165231;
			
			// aapt resource value: 0x7f070062
			public const int questionDefaultTitle = 2131165282;
			
			// aapt resource value: 0x7f07003e
			public const int rightAnswer = 2131165246;
			
			// aapt resource value: 0x7f070039
			public const int saveImageText = 2131165241;
			
			// aapt resource value: 0x7f070038
			public const int saveImageTitle = 2131165240;
			
			// aapt resource value: 0x7f070063
			public const int sectionOutsiders = 2131165283;
			
			// aapt resource value: 0x7f070069
			public const int settingsPin = 2131165289;
			
			// aapt resource value: 0x7f07003c
			public const int skiplocation = 2131165244;
			
			// aapt resource value: 0x7f07003b
			public const int skiplocationtitle = 2131165243;
			
			// aapt resource value: 0x7f070064
			public const int tabExtra = 2131165284;
			
			// aapt resource value: 0x7f070065
			public const int tabMain = 2131165285;
			
			// aapt resource value: 0x7f070037
			public const int takeVideoTime = 2131165239;
			
			// aapt resource value: 0x7f070066
			public const int text_points_jokers = 2131165286;
			
			// aapt resource value: 0x7f070025
			public const int timedHeader = 2131165221;
			
			// aapt resource value: 0x7f07003f
			public const int triesLeft = 2131165247;
			
			// aapt resource value: 0x7f070040
			public const int tryAgain = 2131165248;
			
			// aapt resource value: 0x7f070067
			public const int yes = 2131165287;
			
			// aapt resource value: 0x7f070068
			public const int yourAnswer = 2131165288;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public class Style {
			
			// aapt resource value: 0x7f090001
			public const int MyActionBar = 2131296257;
			
			// aapt resource value: 0x7f090002
			public const int MyActionBarTab = 2131296258;
			
			// aapt resource value: 0x7f090003
			public const int MyActionBarTabBarStyle = 2131296259;
			
			// aapt resource value: 0x7f090000
			public const int MyTheme = 2131296256;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
		
		public class Styleable {
			
			// aapt resource value: { 0x7f010011,0x7f010012,0x7f010013 }
			public static int[] LoadingImageView = new int[] {
					2130771985,
					2130771986,
					2130771987};
			
			// aapt resource value: 2
			public const int LoadingImageView_circleCrop = 2;
			
			// aapt resource value: 1
			public const int LoadingImageView_imageAspectRatio = 1;
			
			// aapt resource value: 0
			public const int LoadingImageView_imageAspectRatioAdjust = 0;
			
			// aapt resource value: { 0x7f010000,0x7f010001,0x7f010002,0x7f010003,0x7f010004,0x7f010005,0x7f010006,0x7f010007,0x7f010008,0x7f010009,0x7f01000a,0x7f01000b,0x7f01000c,0x7f01000d,0x7f01000e,0x7f01000f,0x7f010010 }
			public static int[] MapAttrs = new int[] {
					2130771968,
					2130771969,
					2130771970,
					2130771971,
					2130771972,
					2130771973,
					2130771974,
					2130771975,
					2130771976,
					2130771977,
					2130771978,
					2130771979,
					2130771980,
					2130771981,
					2130771982,
					2130771983,
					2130771984};
			
			// aapt resource value: 16
			public const int MapAttrs_ambientEnabled = 16;
			
			// aapt resource value: 1
			public const int MapAttrs_cameraBearing = 1;
			
			// aapt resource value: 2
			public const int MapAttrs_cameraTargetLat = 2;
			
			// aapt resource value: 3
			public const int MapAttrs_cameraTargetLng = 3;
			
			// aapt resource value: 4
			public const int MapAttrs_cameraTilt = 4;
			
			// aapt resource value: 5
			public const int MapAttrs_cameraZoom = 5;
			
			// aapt resource value: 6
			public const int MapAttrs_liteMode = 6;
			
			// aapt resource value: 0
			public const int MapAttrs_mapType = 0;
			
			// aapt resource value: 7
			public const int MapAttrs_uiCompass = 7;
			
			// aapt resource value: 15
			public const int MapAttrs_uiMapToolbar = 15;
			
			// aapt resource value: 8
			public const int MapAttrs_uiRotateGestures = 8;
			
			// aapt resource value: 9
			public const int MapAttrs_uiScrollGestures = 9;
			
			// aapt resource value: 10
			public const int MapAttrs_uiTiltGestures = 10;
			
			// aapt resource value: 11
			public const int MapAttrs_uiZoomControls = 11;
			
			// aapt resource value: 12
			public const int MapAttrs_uiZoomGestures = 12;
			
			// aapt resource value: 13
			public const int MapAttrs_useViewLifecycle = 13;
			
			// aapt resource value: 14
			public const int MapAttrs_zOrderOnTop = 14;
			
			// aapt resource value: { 0x7f010014,0x7f010015,0x7f010016 }
			public static int[] SignInButton = new int[] {
					2130771988,
					2130771989,
					2130771990};
			
			// aapt resource value: 0
			public const int SignInButton_buttonSize = 0;
			
			// aapt resource value: 1
			public const int SignInButton_colorScheme = 1;
			
			// aapt resource value: 2
			public const int SignInButton_scopeUris = 2;
			static Styleable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Styleable() {
			}
		}
	}
}
#pragma warning restore 1591
