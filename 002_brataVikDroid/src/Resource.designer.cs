namespace brataVik.Droid
{
    public partial class Resource
    {
        public partial class Styleable
        {
            private Styleable()
            {
            }
        }

        public partial class Drawable
        {
            public const int button_alert_save = 2131165184;
            public const int edit_black = 2131165185;
            public const int next = 2131165186;

            private Drawable()
            {
            }
        }

        public partial class Id
        {
            public const int sliding_tabs = 2131230720;
            public const int toolbar = 2131230721;

            private Id()
            {
            }
        }

        public partial class Layout
        {
            public const int Tabbar = 2131492864;
            public const int Toolbar = 2131492865;

            private Layout()
            {
            }
        }

        public partial class Mipmap
        {
            public const int iTransplantApp = 2131558400;
            public const int logo_daldanex_foreground = 2131558401;

            private Mipmap()
            {
            }
        }

        public partial class Style
        {
            public const int MainTheme = 2131689472;
            public const int Theme_Splash = 2131689473;

            private Style()
            {
            }
        }

        public class Xml
        {
            public const int image_share_filepaths = 2131820544;
            public const int standalone_badge = 2131820545;
            public const int standalone_badge_gravity_bottom_end = 2131820546;
            public const int standalone_badge_gravity_bottom_start = 2131820547;
            public const int standalone_badge_gravity_top_start = 2131820548;
            public const int standalone_badge_offset = 2131820549;
            public const int xamarin_essentials_fileprovider_file_paths = 2131820550;

            static Xml()
            {
                Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            private Xml()
            {
            }
        }
    }
}
