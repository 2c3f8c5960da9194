using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Cards
{
    /// <summary>
    /// One card slot of the panel: name, cost, copies left, usable and selected; a click selects a usable card.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class CardView : MonoBehaviour
    {
        [SerializeField] TMP_Text nameTxt;
        [SerializeField] TMP_Text costTxt;
        [SerializeField] TMP_Text amountTxt;
        [SerializeField] Image image;
        [SerializeField] GameObject selectSignal;
        [SerializeField] Color usableColor = Color.white;
        [SerializeField] Color unusableColor = Color.gray;

        public Card Card { get; private set; }
        Button button;

        void Awake()
        {
            button = GetComponent<Button>();
            button.onClick.AddListener(() => CardPanel.Main.Select(Card));
        }

        public void SetData(Card card)
        {
            Card = card;
            card.View = this;
            nameTxt.SetText(card.id);
            costTxt.SetText($"{card.Config.cost}");
            UpdateAmount();
            UpdateUsable();
            RefreshSelectSignal();
        }

        public void UpdateUsable()
        {
            if (Card == null) return;
            button.interactable = Card.CanUse;
            image.color = Card.CanUse ? usableColor : unusableColor;
        }

        public void RefreshSelectSignal()
        {
            selectSignal.SetActive(Card != null && CardPanel.Main.SelectedCard == Card);
        }

        public void UpdateAmount()
        {
            amountTxt.SetText($"x{Card.amount}");
        }
    }
}
