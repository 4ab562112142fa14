/*
 * Wraps a list of HarmedCode values and works out once, at construction, whether any were
 * reported.
 */
using ZalreTia.CommonNoninjectables.Enums;
using System.Collections.Generic;

namespace ZalreTia.CommonNoninjectables.Classes
{
    public class HarmedResult
    {
        public HarmedResult(List<HarmedCode> harmedCodes = null)
        {
            HarmedCodes = harmedCodes;
            // A null list and an empty list both give false, and one or more codes give true. The
            // list reference is kept as passed, so adding to it later doesn't change IsHarmed.
            IsHarmed = harmedCodes != null && harmedCodes.Count > 0;
        }

        public bool IsHarmed { get; }
        public List<HarmedCode> HarmedCodes { get; }
    }
}
