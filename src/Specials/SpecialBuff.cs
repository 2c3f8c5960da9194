/*
 * Base component for buffs: each subclass supplies an icon key and handles activation and
 * deactivation, and may also react when night starts or ends.
 */
using Cores;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Entities;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

namespace Specials
{
	public abstract class SpecialBuff : MonoBehaviour
	{
		public abstract string IconKey{ get; }
		
		public abstract void OnActive();
		public abstract void  OnDeactivate();
		
		public virtual void OnEnterNight(){ }
		public virtual void OnExitNight(){ }
	}
}
