using UnityEngine;

namespace Abilities
{
    /// <summary>
    /// A unit's active skill: requested from the order panel, then cast by the unit's CastSkill action.
    /// </summary>
    public abstract class SkillBase : MonoBehaviour
    {
        public bool IsRequested { get; private set; }
        public abstract bool IsCasting { get; }

        public void Request()
        {
            IsRequested = true;
        }

        public void Cast()
        {
            IsRequested = false;
            if (IsCasting) return;
            OnCast();
        }

        protected abstract void OnCast();
    }

    /// <summary>
    /// Aims one of the spells at the cursor; casting lasts until the player places or cancels it.
    /// </summary>
    public class SpellSkill : SkillBase
    {
        [SerializeField] string spellId = "spell_001";
        Spell.ISpellBase _spell;

        public override bool IsCasting => _spell != null && Cores.EntityPlacer.Main.SpellToCast == _spell;

        protected override void OnCast()
        {
            _spell = Spell.ISpellBase.GetSpell(spellId);
            Cores.EntityPlacer.Main.StartCast(_spell, GetComponent<Entities.Entity>());
        }
    }
}
