/*
 * Holds icon glyphs as one-character strings, each a code point in the Unicode private use area
 * used by the Font Awesome icon font. A string only shows the intended icon when the view renders
 * it with a matching Font Awesome font family; in any other font the character has no meaningful
 * glyph. The comments group the fields by solid and regular styles, and the same code point can
 * look different in each style. Several names share one code point and therefore draw the same
 * glyph.
 */
namespace ZalreTia.ViewModel.Common
{
    /// <summary>
    /// The fields are static readonly rather than const, so they are read at run time. They cannot
    /// be used where C# requires a compile-time constant, such as attribute arguments or switch
    /// case labels.
    /// </summary>
    public static class Icon
    {
        //Font Awesome - Solid fonts icons on https://fontawesome.com/v5/cheatsheet/
        public static readonly string FA_user = "\uF007";
        public static readonly string FA_lock = "\uF023";
        public static readonly string FA_redo = "\uF01E";
        public static readonly string FA_undo = "\uF0E2";
        public static readonly string FA_List = "\uF022";
        public static readonly string FA_plus_circle = "\uF055";
        public static readonly string FA_plus = "\uF067";
        public static readonly string FA_minus_circle = "\uF056";
        public static readonly string FA_minus = "\uF068";
        public static readonly string FA_users = "\uF0C0";
        public static readonly string FA_cogs = "\uF085";
        public static readonly string FA_exclamation = "\uF12A";
        public static readonly string FA_exclamation_bell = "\uF848";
        public static readonly string FA_arrow_alt_to_bottom = "\uF34A";
        public static readonly string FA_asterisk = "\uF069";
        public static readonly string FA_life_ring = "\uF1CD";
        public static readonly string FA_th_list = "\uF00B";
        public static readonly string FA_question_circle = "\uF059";
        public static readonly string FA_envelope = "\uF0E0";
        public static readonly string FA_exchange = "\uF0EC";
        public static readonly string FA_retweet = "\uF361";
        public static readonly string FA_hand_point_down = "\uF0A7";
        public static readonly string FA_images = "\uF302";
        public static readonly string FA_arrow_alt_up = "\uF357";
        public static readonly string FA_tags = "\uF02C";

        // Font Awesome - Regular fonts icons on https://fontawesome.com/v5/cheatsheet/
        public static readonly string FA_Solid_times = "\uF00D";
        public static readonly string FA_Solid_thermometer_half = "\uF2C9";
        public static readonly string FA_Solid_thermometer_cross = "\uF00D";
        public static readonly string FA_Regular_sun = "\uF185";
        public static readonly string FA_Regular_moon = "\uF186";
        public static readonly string FA_documents = "\uF15B";
        public static readonly string FA_circle = "\uF111";
        public static readonly string FA_sliders_h = "\uF1DE";
        public static readonly string FA_user_circle = "\uF2BD";
        public static readonly string FA_trash_alt = "\uF2ED";
        public static readonly string FA_weight = "\uF5CD";
        public static readonly string FA_ellipsis_h = "\uF141";
        public static readonly string FA_edit = "\uF044";
        public static readonly string FA_user_plus = "\uF234";
        public static readonly string FA_clock = "\uF017";
        public static readonly string FA_building = "\uF1AD";
        public static readonly string FA_arrow_right = "\uF356";
        /// <summary>
        /// Holds a different code point from FA_arrow_down, so the two names draw different icons.
        /// </summary>
        public static readonly string FA_arrow_down_full = "\uF354";
        public static readonly string FA_check = "\uF00C";
        public static readonly string FA_info = "\uF30F";
        public static readonly string FA_ToggleOn = "\uF205";
        public static readonly string FA_ToggleOff = "\uF204";
        public static readonly string FA_camera_alt = "\uF332";
        public static readonly string FA_image = "\uF03E";
        public static readonly string FA_arrow_left = "\uF355";
        public static readonly string FA_cloud_upload = "\uF0EE";
        public static readonly string FA_database = "\uF1C0";
        public static readonly string FA_mobile = "\uF10B";
        /// <summary>
        /// Holds the same code point as FA_angles_up, and FA_arrow_down holds the same one as
        /// FA_angles_down. Each pair is interchangeable.
        /// </summary>
        public static readonly string FA_arrow_up = "\uF102";
        public static readonly string FA_arrow_down = "\uF103";
        /// <summary>
        /// Holds a different code point from FA_lock, so the two lock names are not
        /// interchangeable.
        /// </summary>
        public static readonly string FA_locked = "\uF30D";
        public static readonly string FA_hidden = "\uF070";
        public static readonly string FA_visible = "\uF06E";
        public static readonly string FA_align_justify = "\uF039";
        public static readonly string FA_align_left = "\uF036";
        public static readonly string FA_angle_left = "\uF104";
        public static readonly string FA_barcode = "\uF02A";
        public static readonly string FA_lightbulb = "\uF0EB";
        public static readonly string FA_warehouse = "\uF495";
        public static readonly string FA_inventory = "\uF480";
        public static readonly string FA_truck_container = "\uF4DC";
        public static readonly string FA_align_center = "\uF037";
        public static readonly string FA_pencil_ruler = "\uF5AE";
        public static readonly string FA_check_square = "\uF14A";
        public static readonly string FA_search = "\uF002";
        public static readonly string FA_link = "\uF0C1";
        public static readonly string FA_truck_loading = "\uF4DE";
        public static readonly string FA_thumbs_up = "\uF164";
        public static readonly string FA_copy = "\uF0C5";
        public static readonly string FA_piece_work = "\uF4D0";
        public static readonly string FA_ruler_vertical = "\uF548";
        public static readonly string FA_send = "\uF1D8";
        public static readonly string FA_exclamation_circle = "\uF06A";
        public static readonly string FA_sign_in_out = "\uF2F6";
        public static readonly string FA_unlock = "\uF3C1";
        /// <summary>
        /// Like FA_trash_list and FA_up_from_bracket, this value lies in the lower private use
        /// range rather than the F block. It depends on the icon font including that glyph.
        /// </summary>
        public static readonly string FA_transfer = "\uE4AF";
        public static readonly string FA_location = "\uF3C5";
        public static readonly string FA_angles_down = "\uF103";
        public static readonly string FA_angles_up = "\uF102";
        public static readonly string FA_menu = "\uF0C9";
        public static readonly string FA_filter = "\uF0B0";
        public static readonly string FA_trash_list = "\uE2AB";
        public static readonly string FA_up_from_bracket = "\uE590";
        public static readonly string FA_pen = "\uF304";
        public static readonly string FA_tag = "\uF02B";
        public static readonly string FA_clouds_sun = "\uF746";
        public static readonly string FA_inbox_in = "\uF310";
        public static readonly string FA_inbox_out = "\uF311";
    }
}
