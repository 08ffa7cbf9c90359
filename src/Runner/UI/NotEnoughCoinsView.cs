/*
 * Holds the message label and the yes and no buttons of the not-enough-coins pop-up.
 */
using UnityEngine;

namespace Runner.UI
{
    public class NotEnoughCoinsView : MonoBehaviour
    {
        public UILabel labelMessage;
        public UIButton btnYes;
        public UIButton btnNo;
    }
}
