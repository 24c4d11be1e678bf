namespace GALLANIX.MVVM
{
    /// <summary>
    /// What IProgressPresenter.Show displays: the title, and whether the work may be cancelled.
    /// </summary>
    public class ProgresPresenterOptions
    {
        public string Title { get; set; }
        public bool CanBeCanceled { get; set; }
    }
}
