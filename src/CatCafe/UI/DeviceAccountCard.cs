/*
 * Displays one saved game account as a selectable card in a list. The nested factory creates the
 * card from its prefab and fills it from the user data in one step. Awake finds the name, level
 * and date text children by name, and PopulateFields writes the guest title with the game id, the
 * dates, the level and the account id into them. Tapping the card raises OnButtonTapped with the
 * card as sender.
 */
using System;
using CatCafe.Data;
using CatCafe.Localization;
using Runaway.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CatCafe.UI
{
	public class DeviceAccountCard : MonoBehaviour
	{
		public class Factory : Factory<DeviceAccountCard>
		{

			public DeviceAccountCard Create(UPlatform.UserData<CatCafePublicData> userData)
			{
				// Awake has already looked up the text children by the time this returns, so
				// PopulateFields can write to them.
				DeviceAccountCard card = base.Create();
				card.PopulateFields(userData);
				return card;
			}
		}

		#region Constants

		private const string GUEST_LOCALISATION_KEY = "GUEST_PASS_TITLE_1";
        #endregion
       
		#region Events

		public event EventHandler OnButtonTapped;

		#endregion

        #region Public properties

        public string AccountID { get; private set; }
        #endregion

        // We use this handy public interface for setting the text component values
        public string Level
		{
			get { return _levelText.text; }
			set { _levelText.text = value; }
		}

		public string CreatedOn
		{
			get { return _createdOnText.text; }
			set { _createdOnText.text = value; }
		}

		public string UpdatedOn
		{
			get { return _updatedOnText.text; }
			set { _updatedOnText.text = value; }
		}

		#region Unity references

		private Text _nameText;
		private LocalizedText _localizedNameText;

		private Text _levelText;

		private Text _createdOnText;

		private Text _updatedOnText;

        #endregion


        public UPlatform.UserGame<CatCafePublicData> GameUserData { get; set; }

		private void Awake()
		{
			_nameText = transform.SearchForNamedChild<Text>("Name");
			_localizedNameText = _nameText.GetComponent<LocalizedText>();
			_levelText = transform.SearchForNamedChild<Text>("Level");
			_createdOnText = transform.SearchForNamedChild<Text>("CreatedOn");
			_updatedOnText = transform.SearchForNamedChild<Text>("UpdatedOn");
		}

		public void PopulateFields(UPlatform.UserData<CatCafePublicData> userData)
		{
			// The localized title has to be set first because the next line reads it back from the
			// text component and appends the game id, for example "<guest title> - 42".
			_localizedNameText.SetKeyAndUpdate(GUEST_LOCALISATION_KEY);
			_nameText.text = $"{_nameText.text} - {userData.userGame.id}";
			// The stored Unix timestamps are converted to local time before formatting, so the
			// same account can show a different day on devices in other time zones.
			CreatedOn = userData.userGame.created_on.FromUnixEpochToLocal().ConvertDateTimeToDDMMYY();
			UpdatedOn = userData.userGame.updated_on.FromUnixEpochToLocal().ConvertDateTimeToDDMMYY();
			AccountID = userData.userAccount.account_id;
            GameUserData = userData.userGame;
			// This reads GameUserData, so it must stay after the assignment above.
			Level = GameUserData.@public.level.ToString();
		}

		public void ButtonTapped()
		{
			// The event does nothing if no one is subscribed; listeners read AccountID or
			// GameUserData from the sender.
			OnButtonTapped?.Invoke(this, new EventArgs());
		}
	}
}
