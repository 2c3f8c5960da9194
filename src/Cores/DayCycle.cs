/*
 * Tweens the scene's main 2D light between a day colour and a night colour. Awake stores the
 * instance in the static Main so other code can call SetTime. The DOColor extension builds the
 * DOTween tween on Light2D.color that SetTime starts.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.Rendering;
using Cysharp.Threading.Tasks;

namespace Cores
{
    public class DayCycle : MonoBehaviour
    {
        public static DayCycle Main;

        [SerializeField] Light2D mainLight;

        [SerializeField] Color dayLight;
        [SerializeField] Color nightLight;

        void Awake()
        {
            Main = this;
        }

        public void SetTime(DayTime time)
        {
            // Day fades in over 1.5 seconds and night over 3, both linear. Any other DayTime value
            // leaves the light unchanged.
            switch (time)
            {
                case DayTime.Day:
                    mainLight.DOColor(dayLight, 1.5f).SetEase(Ease.Linear);
                    break;
                case DayTime.Night:
                    mainLight.DOColor(nightLight, 3f).SetEase(Ease.Linear);
                    break;
            }
        }
    }

    public static class Light2DTweenExtensions
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Light2D target, Color endValue, float duration)
        {
            var tweenerCore = DOTween.To(() => target.color, x => target.color = x, endValue, duration);
            // Setting the light as the target lets DOTween calls that take a target, such as
            // DOKill, find this tween.
            tweenerCore.SetTarget(target);
            return tweenerCore;
        }
    }


}
