/*
 * Plain settings holder with two flags and a list of element names; it has no behaviour of its
 * own.
 */
using System.Collections.Generic;


namespace ZalreTia.FENSALIX.Helpers
{
    public class CustomKeyboardConfig
    {
        public bool UseGlobalEvent { get; set; }
        public bool SendShownMessage { get; set; }
        public List<string> ElementXNames { get; set; }
    }
}
