/*
 * One database row of player preferences whose setters store the value and call Save at once, so
 * every assignment becomes an update, or an insert when the update changes no row. Volumes are
 * clamped to 0..1, and shortLanguage reduces the stored language name to the column code used by
 * localization.
 */
using System;
using SimpleSQL;
using UnityEngine;

namespace GalnoDor
{
	public class UserSettings : DbTable
	{
		#region Variables and properties

		private int _playFabDataVersion;

		public int playFabDataVersion
		{
            get
            {
                return _playFabDataVersion;
            }
            set
            {
                _playFabDataVersion = value;
                Save();
            }
		}

		private string _language;

		public string language
		{
            get
            {
                return _language;
            }
            set
            {
                _language = value;
                Save();
            }
		}

		public string shortLanguage
		{
			get
			{
				// Matching is case-insensitive: "English" and "EN" give "en", "Spanish" gives
				// "es", and any other value gives "xx"; language must not be null.
				switch (language.ToLower())
				{
					case "english":
					case "en":
						return "en";
					case "spanish":
					case "es":
						return "es";
					default:
						return "xx";
				}
			}
		}

		private float _musicVolume;

		public float musicVolume
		{
            get
            {
                return _musicVolume;
            }
            set
            {
                // For example 1.4 is stored as 1 and -0.2 as 0.
                _musicVolume = Mathf.Clamp01(value);
                Save();
            }
		}

		private float _totalPlayedTime;

		public float totalPlayedTime
		{
            get
            {
                return _totalPlayedTime;
            }
            set
            {
                // Each assignment writes to the database, including the session total added in
                // GameFramework.OnDestroy.
                _totalPlayedTime = value;
                Save();
            }
		}

		private float _fxVolume;

		public float fxVolume
		{
            get
            {
                return _fxVolume;
            }
            set
            {
                // Same 0..1 clamp as musicVolume before the save.
                _fxVolume = Mathf.Clamp01(value);
                Save();
            }
		}

		private bool _musicMuted;

		public bool musicMuted
		{
            get
            {
                return _musicMuted;
            }
            set
            {
                _musicMuted = value;
                Save();
            }
		}

		private int _sessionNumber;

		public int sessionNumber
		{
            get
            {
                return _sessionNumber;
            }
            set
            {
                // Incrementing with ++ reads and then assigns, so it costs one save.
                _sessionNumber = value;
                Save();
            }
		}

		private int _partidaNumber;

		public int partidaNumber
		{
            get
            {
                return _partidaNumber;
            }
            set
            {
                _partidaNumber = value;
                Save();
            }
        }

		private bool _fxMuted;

		public bool fxMuted
		{
            get
            {
                return _fxMuted;
            }
            set
            {
                _fxMuted = value;
                Save();
            }
        }

		private int _qualityLevel;

		public int qualityLevel
		{
            get
            {
                return _qualityLevel;
            }
            set
            {
                _qualityLevel = value;
                // The level is stored as given, without a range check.
                Save();
            }
        }

		private bool _allowVibration;

		public bool allowVibration
		{
            get
            {
                return _allowVibration;
            }
            set
            {
                _allowVibration = value;
                Save();
            }
        }

		#endregion
	}
}
