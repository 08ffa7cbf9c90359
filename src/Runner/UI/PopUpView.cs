/*
 * Holds the message label and OK button used by PopUpController.
 */
using UnityEngine;

namespace Runner.UI
{
    public class PopUpView : MonoBehaviour
    {
        public UILabel labelMessage;
        public UIButton btnOk;
    }
}
