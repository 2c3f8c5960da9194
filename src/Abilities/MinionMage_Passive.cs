using Cores;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Abilities
{
    /// <summary>
    /// The mage's knock-up, ready again after its cooldown.
    /// </summary>
    public class MinionMage_Passive : MonoBehaviour
    {
        [SerializeField] float cooldown = 8f;

        public bool KnockUpReady { get; private set; } = true;

        public void StartCooldown()
        {
            Cooldown().Forget();
        }

        async UniTask Cooldown()
        {
            KnockUpReady = false;
            await BattleTask.Delay(cooldown);
            KnockUpReady = true;
        }
    }
}
