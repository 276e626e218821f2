/*
 * A serializable data record that pairs one CatTrait with a true/false switch per named animation,
 * grouped as sit, sleep, stretch and personality animations. This class holds only the flags and
 * does not read them itself.
 */
using System;
using CatCafe.Enums;

namespace CatCafe.Data
{
    [Serializable]
    public class PersonalityAnimationsData : ItemData
    {
        /// <summary>
        /// The trait that this record's switches belong to.
        /// </summary>
        public CatTrait Trait;

        public bool Sit_Bottom;
        public bool Sit_Idle;
        public bool Sit_Knead;
        public bool Sit_Lazy;
        public bool Sit_Lick_Hand;
        public bool Sit_Lick_Leg;
        public bool Sit_Low;
        public bool Sit_retard_Lick;
        public bool Sit_Roast;

        public bool Sleep_A;
        public bool Sleep_B;
        public bool Sleep_Back;
        public bool Sleep_Extreme;
        public bool Sleep_Idle;
        public bool Sleep_Sexy;
        public bool Sleep_Tucked;

        public bool Stretch;

        /// <summary>
        /// The Pers_ switches are named after personality types, one flag each, separate from the
        /// pose switches above.
        /// </summary>
        public bool Pers_Adventurous;
        public bool Pers_Assertive;
        public bool Pers_Capricious;
        public bool Pers_Chill;
        public bool Pers_Cuddly;
        public bool Pers_Curious;
        public bool Pers_Friendly;
        public bool Pers_Gentle;
        public bool Pers_Goofy;
        public bool Pers_Playful;
        public bool Pers_Shy;
        public bool Pers_Sleepy;
        public bool Pers_Smart;

    }
}
