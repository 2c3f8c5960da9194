/*
 * Defines area spells that work together with an indicator. GetSpell turns a spell id into an
 * instance. UseIndicator must run before FinishCast, because it stores the indicator's detector
 * and sizes its radius. FinishCast then applies the effect to whoever that detector currently
 * holds.
 */
using Entities;
using Indicators;
using TMPro;
using UnityEngine;
using UX;

namespace Spell
{
    public interface ISpellBase
    {
        void UseIndicator(Indicator indicator);
        void FinishCast(Vector2 position);
        void StartCast(){}

        /// <summary>
        /// Unknown ids fall back to the heal spell rather than failing.
        /// </summary>
        public static ISpellBase GetSpell(string id)
        {
            return id switch
            {
                "spell_001" => new SpellDamageAOE(),
                "spell_002" => new SpellHealAOE(),
                _ => new SpellHealAOE()
            };
        }
    }

    public class SpellHealAOE : ISpellBase
    {
        /// <summary>
        /// radius sizes the indicator's detector; the heal is a fraction passed to HealPercent for
        /// every ally in the detector.
        /// </summary>
        public const float radius = 3f, healPercent = 0.5f;
        private SpellDetector _detector;

        public void UseIndicator(Indicator indicator)
        {
            _detector = indicator.detector;
            indicator.SetRadius(radius);
        }

        public void FinishCast(Vector2 position)
        {
            foreach (var ally in _detector.Allies)
            {
                ally.HealPercent(healPercent);
            }
        }
    }

    public class SpellDamageAOE : ISpellBase
    {
        public const float radius = 4f, damagePercent = 0.65f;
        private SpellDetector _detector;

        public void UseIndicator(Indicator indicator)
        {
            _detector = indicator.detector;
            indicator.SetRadius(radius);
        }

        public void FinishCast(Vector2 position)
        {
            foreach (var enemy in _detector.Enemies)
            {
                // The damage is a share of each enemy's own maximum, so an enemy with MaxHP 200
                // takes 0.65 × 200 = 130.
                enemy.TakeDamage(enemy.MaxHP * damagePercent);
            }
        }
    }
}
