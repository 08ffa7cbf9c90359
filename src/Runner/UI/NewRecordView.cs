using UnityEngine;

namespace Runner.UI
{
    /// <summary>
    /// Widgets of the new-high-score screen shown at the end of a run.
    /// </summary>
    public class NewRecordView : MonoBehaviour
    {
        public UILabel labelScore;
        public UIButton btnNext;
    }
}
