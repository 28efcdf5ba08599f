/*
 * Wraps TalkingData game analytics behind a singleton: StartGame and EndGame mark the session, and
 * UserLogin registers an account with its name, type and server number.
 */
using Swift;
using UnityEngine;

namespace Game.Statistics
{
    public class TalkingDataHelper : SingleInstance<TalkingDataHelper>
    {
        public bool Enable = true;
        TalkingDataHelper()
        {
        }

        public void StartGame()
        {
            TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", "Demo测试");
			LogHelper.Log ("OnStart调用完毕");
        }

        public void EndGame()
        {
            TalkingDataGA.OnEnd();
        }

        public void UserLogin(string id, string nickname, int GameServer)
        {
            TDGAAccount account = TDGAAccount.SetAccount(id);
            account.SetAccountName(nickname);
            account.SetAccountType(AccountType.TYPE1);
            // The server number is passed as a string built by concatenation.
            account.SetGameServer(GameServer + "");
            LogHelper.Log("UserLogin调用完毕");
        }
    }
}
