/*
 * Gives readable names to single-character strings from the Font Awesome 5 icon fonts, so text
 * controls can show icons by name. Each group matches one font style, and a glyph shows as its
 * icon only when the text uses that style's font.
 */
namespace BelriTia.Helpers
{
    /// <summary>
    /// Font Awesome 5 Icons Glyph ton matching the icon name.
    /// </summary>
    public static class Glyphs
    {
        // Font Awesome Regular
        public const string search = "\uf002"; // regular

        // Font Awesome Solid
        public const string search_dollar = "\uf688";
        /// <summary>
        /// Because these are const, each value is copied into the calling code at build time, so
        /// other assemblies see a change only after they are rebuilt.
        /// </summary>
        public const string newspaper = "\uf1ea";
        public const string globe = "\uf0ac";
        public const string gavel = "\uf0e3";
        public const string qrcode = "\uf029";
        public const string calendar_alt = "\uf073";
        public const string file_alt = "\uf15c";
        public const string user = "\uf007";
        public const string check_circle = "\uf058";
        public const string fa_check = "\uf00c";
        public const string fa_envelope = "\uf0e0";
        public const string fa_bars = "\uf0c9";
        public const string fa_home = "\uf015";
        public const string fa_bell = "\uf0f3";
        public const string fa_inbox = "\uf01c";
        public const string fa_ban = "\uf05e";
        public const string fa_lock = "\uf023";
        public const string fa_arrow_left = "\uf060";
        public const string sign_out_alt = "\uf2f5";
        public const string exclamation_triangle = "\uf071";
        public const string fa_bullhorn = "\uf0a1";
        public const string external_link_alt = "\uf35d";
        public const string fa_whatsapp = "\uf2a0";
        public const string fa_phone = "\uf095";
        public const string fa_cog = "\uf013";
        public const string fa_address_card = "\uf2bb";
        public const string fa_circle ="\uF111";

        public const string fa_twitter_square = "\uf099";
        public const string fa_youtube = "\uf167";
        public const string fa_facebook_square = "\uf39e";
        public const string fa_instagram_square = "\uf16d";

        public const string fa_star = "\uf005";
        public const string fa_map_marker_alt = "\uF3C5";
        public const string fa_clock = "\uF017";
        public const string fa_external_link_square_alt = "\uF360";
        /// <summary>
        /// Same character as external_link_alt above, since F35D equals f35d; editing one constant
        /// leaves the other unchanged.
        /// </summary>
        public const string fa_external_link_alt = "\uF35D";
        public const string fa_folder_open = "\uF07C";
        public const string fa_balance_scale = "\uF24E";

        public const string fa_comment_dots = "\uF4AD";

        public const string fa_question = "\uF128";
        public const string fa_question_circle = "\uF059";

        public const string fa_heart = "\uF004";

        public const string fa_flag = "\uF024";
        public const string fa_graduation_cap = "\uF19D";

        /// <summary>
        /// Same value as exclamation_triangle; change both to keep them equal.
        /// </summary>
        public const string fa_exclamation_triangle = "\uF071";

    }
}
