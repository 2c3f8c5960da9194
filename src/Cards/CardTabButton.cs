using Entities;
using UnityEngine;
using UnityEngine.UI;

namespace Cards
{
    /// <summary>
    /// Switches the card panel to its tab and shows whether that tab is the current one.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class CardTabButton : MonoBehaviour
    {
        [SerializeField] EntityType type;
        [SerializeField] GameObject currentSignal;

        void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() => CardPanel.Main.SwitchTab(type));
        }

        public void Refresh()
        {
            currentSignal.SetActive(CardPanel.Main.CurrentTab == type);
        }
    }
}
