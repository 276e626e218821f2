/*
 * Tracks customer notes and builds collectibles through the CollectibleBehaviour factory. Each
 * creation method creates the object first and then moves it to the requested spawn location.
 * InitializeLoadedCollectibleInstances restores the saved collectibles the world manager holds.
 * AddNewNoteToList rejects a note whose behaviour is already listed. When the list grows beyond
 * the limit, it turns the oldest note into a collectible.
 */
using System;
using System.Collections.Generic;
using CatCafe.Behaviours;
using CatCafe.Enums;
using CatCafe.Instances;
using CatCafe.UI;
using CatCafe.UI.Delivery;
using UnityEngine;
using Zenject;

namespace CatCafe.Managers
{
    public class CollectibleManager
    {
        public List<CustomerNote> CustomerNotes = new List<CustomerNote>();
        /// <summary>
        /// Number of notes kept before AddNewNoteToList starts turning the oldest note, at index 0,
        /// into a collectible.
        /// </summary>
        private int maxCustomerNotes = 10;

        public bool AutoLoot = false;
        private WorldManager _worldManager;
        private CollectibleBehaviour.Factory _collectableBehaviourFactory;

        [Inject]
        private void Initialise(WorldManager worldManager, DataManager dataManager,
            CollectibleBehaviour.Factory collectableBehaviourFactory, ResourceManager ResourceManager)
        {
            _worldManager = worldManager;
            _collectableBehaviourFactory = collectableBehaviourFactory;
        }

        /// <summary>
        /// Duplicates are matched by reference on noteBehaviour; a duplicate is killed instead of
        /// added.
        /// </summary>
        public void AddNewNoteToList (CustomerNote note)
        {
            bool isUnique = true;

            //Search for duplicate note by checking the CollectibleBehaviour 
            foreach (var customerNote in CustomerNotes)
            {
                if(customerNote.noteBehaviour == note.noteBehaviour)
                {
                    isUnique = false;
                    break;
                }
            }

            //Add note if unique, otherwise kill
            if(isUnique)
            {
                CustomerNotes.Add(note);
                // With a limit of 10, adding the eleventh note makes Count 11. Then 11 - 1 >= 10,
                // so the note at index 0 creates its collectible without playing the animation and
                // is killed.
                if (CustomerNotes.Count - 1 >= maxCustomerNotes)
                {
                    CustomerNote failedNote = CustomerNotes[0];
                    failedNote.CreateCollectibleWithoutAnimationPlaying();
                    failedNote.Kill();
                }
            }
            else
            {
                note.Kill();
            }
        }

        /// <summary>
        /// Creates the reward pickup through the factory, then moves it to the spawn location.
        /// </summary>
        public CollectibleBehaviour CreateRewardCollectible(string reward, Sprite icon, Vector2 spawnLocation, int Quantity, bool autoCollect = true)
        {
            CollectibleBehaviour go = _collectableBehaviourFactory.CreateReward(reward, Quantity, autoCollect, false);
            go.transform.position = spawnLocation;
            return go;
        }

        public CollectibleBehaviour CreateCustomCollectible(Sprite icon, Vector2 spawnLocation, int Quantity)
        {
            return _collectableBehaviourFactory.CreateCustomCollectible(icon, spawnLocation, Quantity) ;
        }

        public CollectibleBehaviour CreateCollectible(Currency currency, long currencyAmount,Vector2 spawnLocation, bool autoCollect)
        {
            return CreateCollectible(currency, currencyAmount, spawnLocation, autoCollect, false);
        }

        /// <summary>
        /// The factory places the object first, and this method then moves it to spawnLocation.
        /// </summary>
        public CollectibleBehaviour CreateCollectible(Currency currency, long currencyAmount, Vector2 spawnLocation, bool autoCollect, bool isFake)
        {
            CollectibleBehaviour go = _collectableBehaviourFactory.Create(currency, currencyAmount, autoCollect,isFake);
            go.transform.position = spawnLocation;
            return go;
        }

        public GhostCollectibleBehaviour CreateGhostCollectible(Currency currency, long currencyAmount, Vector2 spawnLocation, bool autoCollect)
        {
            GhostCollectibleBehaviour go = _collectableBehaviourFactory.CreateGhost(currency, currencyAmount, autoCollect);
            go.transform.position = spawnLocation;
            return go;
        }

        public CollectibleBehaviour CreateCollectible(Currency currency, long currencyAmount, Vector2 spawnLocation, bool autoCollect, List<CustomerComponentInstance> customerComponents, string catID, string customerName, TimeSpan timeTaken, bool shouldDisplayBonusRibbon = false)
        {
            CollectibleBehaviour go = _collectableBehaviourFactory.Create(currency, currencyAmount, autoCollect, customerComponents, catID, customerName, timeTaken,shouldDisplayBonusRibbon);
            go.transform.position = spawnLocation;
            return go;
        }

        /// <summary>
        /// Restored pickups take the factory's save path, so their AI is flagged as created from
        /// save.
        /// </summary>
        public CollectibleBehaviour CreateCollectibleFromSave(CollectibleInstance collectibleInstance, Vector2 spawnLocation, bool autoCollect, bool instant = false)
        {
            CollectibleBehaviour go = _collectableBehaviourFactory.CreateFromSave(collectibleInstance, autoCollect, instant);
            go.transform.position = spawnLocation;
            return go;
        }

        /// <summary>
        /// Recreates a behaviour for each collectible instance the world manager returns. Each is
        /// placed at its stored PositionX and PositionY, with auto-collect off and instant resource
        /// loading on.
        /// </summary>
        public void InitializeLoadedCollectibleInstances()
        {
            var collectables = _worldManager.GetAllCollectables();
            foreach (var instance in collectables)
            {
                CreateCollectibleFromSave(instance, new Vector2(instance.PositionX, instance.PositionY), false, true);
            }
        }

    }
}
