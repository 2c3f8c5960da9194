/*
 * Holds one card's state in the hand: the config it was made from, how many copies remain and
 * whether it can be played now. CanUse changes only through RecalculateUsable, which combines an
 * outside group condition, a stock check and a gold check against the current battle.
 */
using Entities;
using UnityEngine;

namespace Cards
{
    [System.Serializable]
    public class Card
    {
        public string id;
        
        public EntityType type;

        public CardConfig Config;

        public CardView View { get; set; }

        public int amount=1;

        public int troopAmount = 1;

        public bool GeneralUsableCondition { get; set; } = true;

        public bool CanUse;

        public Card(CardConfig config, EntityType type)
        {
            Config = config;
            id = config.id;
            this.type = type;
            // Minion configs carry their own troop count, and every other config keeps the default
            // of 1.
            if (config is Config_MinionCard minionCard)
            {
                troopAmount = minionCard.troops;
            }
        }

        public void RecalculateUsable()
        {
            CanUse = GeneralUsableCondition && HaveCard && EnoughCurrency;
        }

        bool EnoughCurrency
        {
            get
            {
                return Cores.TDGame.Battle.Gold >= Config.cost;
            }
        }

        bool HaveCard
        {
            get
            {
                return amount>0;
            }
        }
    }
}
