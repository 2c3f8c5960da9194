using Cores;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Cards
{
    /// <summary>
    /// Holds the shared UI parts: the tip line and the button that starts the night.
    /// </summary>
    public class UIManager : MonoBehaviour
    {
        public static UIManager Main;

        public UX.TipView tipView;
        [SerializeField] Button nightBtn;

        public static bool IsOverUI => EventSystem.current.IsPointerOverGameObject();

        void Awake()
        {
            Main = this;
            nightBtn.onClick.AddListener(() => TDGame.Battle?.StartNight());
        }
    }
}
