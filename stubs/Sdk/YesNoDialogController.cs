// Stand-in for FantomLib's native yes/no dialog: Show opens it; a player's Yes or No closes it, and
// Yes fires the event that the scene wires to it.
using UnityEngine;
using UnityEngine.Events;

namespace FantomLib
{
    public class YesNoDialogController : MonoBehaviour
    {
        public string message;
        public UnityEvent onYes = new UnityEvent();
        public bool isOpen;

        public void Show()
        {
            isOpen = true;
            print("Dialog: " + message + " [Yes] [No]");
        }

        public void Yes()
        {
            isOpen = false;
            onYes.Invoke();
        }

        public void No()
        {
            isOpen = false;
        }
    }
}
