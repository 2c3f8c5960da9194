/*
 * Shows a single line of player feedback. Tip contexts get fixed green prompts and error contexts
 * get red messages, and unmatched values show empty text.
 */
using TMPro;
using UnityEngine;

namespace UX
{
	public class TipView : MonoBehaviour
	{
		[SerializeField] private Color     greenColor = Color.green;
		[SerializeField] private Color     whiteColor = Color.white;
		[SerializeField] private Color     redColor = Color.red;
		[SerializeField] private TMP_Text text;

		public void Show(TipContext context)
		{
			gameObject.SetActive(true);

			var content = context switch
			{
				TipContext.ChoosePlaceToSummon => "Choose a place to summon",
				TipContext.ChooseHeroToFollow  => "Choose a hero to follow",
				TipContext.ChoosePlaceToBuild  => "Choose a place to build",
				TipContext.ChoosePlaceToMove   => "Choose a place to move",
				_ => "",
			};

			text.SetText(content);
			text.color = greenColor;
		}

		public void Show(ErrorContext context)
		{
			gameObject.SetActive(true);

			var content = context switch
			{
				ErrorContext.ReachMaximumNumberOfHeroes => $"Reach maximum number of heroes ({Cores.TDGame.Battle.Heroes.Count}/{Cores.TDGame.Battle.MaxHeroesAmount}).",
				ErrorContext.LetSummonHeroesFirst => "Let's summon the heroes first.",
				ErrorContext.NeedAtLeastOneHeroWithoutMinions => "Need at least one hero without minions.",
				ErrorContext.CanOnlyBeUsedAtDay => "Can only be used at day.",
				ErrorContext.CanOnlyBeUsedAtNight => "Can only be used at night.",
				_ => "",
			};

			text.SetText(content);
			text.color = redColor;
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}

	public enum TipContext
	{
		/// <summary>
		/// Listed first, so a default TipContext is Unknown and shows empty text.
		/// </summary>
		Unknown,
		ChoosePlaceToSummon,
		ChooseHeroToFollow,
		ChoosePlaceToBuild,
		ChoosePlaceToMove
	}

	public enum ErrorContext
	{
		/// <summary>
		/// With no Unknown member, a default ErrorContext is this first value.
		/// </summary>
		ReachMaximumNumberOfHeroes,
		LetSummonHeroesFirst,
		NeedAtLeastOneHeroWithoutMinions,
		CanOnlyBeUsedAtDay,
		CanOnlyBeUsedAtNight
	}
}
