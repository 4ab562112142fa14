/*
 * Holds one checklist criterion for display and editing: its ids, text, comment, position and
 * three answer flags. Each answer setter also raises change notices for ShortTextWithIndex and
 * AnswerColor, since both are computed from the flags and have no setters of their own. The colour
 * comes from application resources with built-in fallbacks, and the short label cuts long text to
 * 35 characters after its position number.
 */
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.Inspections.InspectionCheckListPage
{
    public class InspectionCriteriaItemViewModel : ViewModelBase
    {
        public string Id  { get; set; }
        public string Text { get; set; }
        public string InspectionTaskId { get; set; }
        public string InspectionCriteriaByJobsiteId { get; set; }

        private bool _answerYes;
        public bool AnswerYes
        {
            get => _answerYes;
            set { SetProperty(ref _answerYes, value, nameof(AnswerYes)); OnPropertyChanged(nameof(ShortTextWithIndex)); OnPropertyChanged(nameof(AnswerColor)); }
        }

        private bool _answerNo;
        public bool AnswerNo
        {
            get => _answerNo;
            set { SetProperty(ref _answerNo, value, nameof(AnswerNo)); OnPropertyChanged(nameof(ShortTextWithIndex)); OnPropertyChanged(nameof(AnswerColor)); }
        }

        private bool _answerNotAssigned;
        public bool AnswerNotAssigned
        {
            get => _answerNotAssigned;
            set { SetProperty(ref _answerNotAssigned, value, nameof(AnswerNotAssigned)); OnPropertyChanged(nameof(ShortTextWithIndex)); OnPropertyChanged(nameof(AnswerColor)); }
        }

        /// <summary>
        /// Yes outranks No and No outranks NotAssigned. A missing resource leaves the out value
        /// null, the cast keeps it null and the MauiConsts colour is used instead; with no answer
        /// the colour is transparent.
        /// </summary>
        public Microsoft.Maui.Graphics.Color AnswerColor
        {
            get
            {
                Application.Current.Resources.TryGetValue("darkGreen",out var green);
                Application.Current.Resources.TryGetValue("primary", out var red);
                Application.Current.Resources.TryGetValue("blue", out var blue);
                if (AnswerYes)
                {
                    return (Microsoft.Maui.Graphics.Color)green ?? MauiConsts.Colors.Green.Color;
                }
                if (AnswerNo)
                {
                    return (Microsoft.Maui.Graphics.Color)red ?? MauiConsts.Colors.Red.Color;
                }
                if (AnswerNotAssigned)
                {
                    return (Microsoft.Maui.Graphics.Color)blue ?? MauiConsts.Colors.Blue.Color;
                }

                return MauiConsts.Colors.Transparent.Color;
            }
        }

        public string Comment { get; set; }
        public int OrderIndex { get; set; }

        public string ShortTextWithIndex
        {
            get
            {
                // Null or empty text gives an empty label, without the index.
                if (string.IsNullOrEmpty(Text)) return string.Empty;
                // Example: OrderIndex 2 with 40 characters of text gives "2. ", the first 35
                // characters and "..."; text of exactly 35 characters is shown whole.
                return Text.Length > 35 ?
                $"{OrderIndex}. {Text?.Substring(0, 35)}..." :
                $"{OrderIndex}. {Text}";
            }
        }

        private string PrefixAnswerProvided()
        {
            // Returns one prefix when no answer flag is set and a checked-box character otherwise.
            return !AnswerYes && !AnswerNo && !AnswerNotAssigned ? $"{Convert.ToChar(95)}" : '☑'.ToString();
        }

        public bool IsReadOnly { get; set; }
    }
}
