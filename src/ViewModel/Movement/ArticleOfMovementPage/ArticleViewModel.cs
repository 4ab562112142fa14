namespace ZalreTia.ViewModel.Movement.ArticleOfMovementPage
{
    /// <summary>
    /// Plain data holder for one article line on the movement page; no validation, so any property
    /// may be null.
    /// </summary>
    public class ArticleViewModel
    {
        /// <summary>
        /// The guid of the row.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// The guid of the possible jobsiteutilizedarticle
        /// </summary>
        public string JobsiteUtilizedArticleId { get; set; }


        public string Number { get; set; }

        public string Label { get; set; }

        /// <summary>
        /// Null when no weight is given, which is not the same as zero.
        /// </summary>
        public double? Weight { get; set; }
    }
}
