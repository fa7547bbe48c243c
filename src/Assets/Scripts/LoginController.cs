/*
 * Advances the login-bonus day counter at startup and on resume.
 */
using System;
using UnityEngine;

public class LoginController : EL_Singleton<LoginController>
{
    public const int BONUS_COUNT_LIMIT = 8;

    protected override void Initialize() {
		
	}

    void OnApplicationPause(bool isPaused)
    {
		if(!isPaused) {
			UpdateLoginBonus();
		}
    }

    void Start()
    {
		UpdateLoginBonus();
    }

    public void UpdateLoginBonus(bool force = false)
    {
		int login_count = 0;
		TimeSpan apast = new TimeSpan();

		login_count = SaveData.save_field.login_count;
		// A zero count is advanced only when force is set, and the count moves at most once per
		// calendar day. It moves only if the bonus for the current count has been claimed and the
		// count is below the limit. The last-login time is refreshed whenever this block runs.
		if(login_count != 0 || force){
			if( login_count < LoginController.BONUS_COUNT_LIMIT){
				if(SaveData.save_field.login_bonus_flag[login_count]){
					apast = DateTime.Now.Date - SaveData.save_field.last_loding_data.Date;
					if(1 <= apast.Days) {
						SaveData.save_field.login_count = login_count + 1;
					}
				}
			}
			SaveData.save_field.last_loding_data = DateTime.Now;
		}
    }

    public int GetLoginCount()
    {
        return SaveData.save_field.login_count;
    }

    public int GetCountLimit()
    {
        return BONUS_COUNT_LIMIT;
    }
}
