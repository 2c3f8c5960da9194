using System.Collections.Generic;
using Cores;
using UnityEngine;
using UnityEngine.UI;

namespace Abilities
{
    /// <summary>
    /// The order panel of the selected unit: move it, or use its skill.
    /// </summary>
    public class EntityActions : MonoBehaviour
    {
        public static EntityActions Main;

        [SerializeField] Button moveBtn;
        [SerializeField] Button skillBtn;

        /// <summary>
        /// The panel and everything on it; clicks here keep the selection.
        /// </summary>
        public List<Transform> FocusUIs = new();

        void Awake()
        {
            Main = this;
            moveBtn.onClick.AddListener(() => EntityPlacer.Main.StartMove(SelectHandler.Main.SelectedEntity));
            skillBtn.onClick.AddListener(() => SelectHandler.Main.SelectedEntity.Skill.Request());
            FocusUIs.AddRange(GetComponentsInChildren<Transform>(true));
            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
            var selected = SelectHandler.Main.SelectedEntity;
            // Only what the player places can be moved: no monster, no main tower.
            moveBtn.gameObject.SetActive(selected.type != Entities.EntityType.Monster && selected is not Towers.MainTower);
            skillBtn.gameObject.SetActive(selected.Skill);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
