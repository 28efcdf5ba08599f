using UnityEngine;

namespace ProjectS.Game
{
    /// <summary>
    /// The local player's account id, known at launch: made up on the first launch and kept in
    /// PlayerPrefs; a login with another id replaces it.
    /// </summary>
    public class Player
    {
        public static readonly Player Instance = new Player();

        const string Key = "PlayerID";

        public string PlayerID
        {
            get
            {
                if (PlayerPrefs.GetString(Key, "") == "")
                    PlayerPrefs.SetString(Key, new System.Random().Next(100000, 1000000).ToString());
                return PlayerPrefs.GetString(Key, "");
            }
            set { PlayerPrefs.SetString(Key, value); }
        }
    }
}
