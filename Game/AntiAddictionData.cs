/*
 * Turns an anti-addiction status code into a localized notice for the player. Create rejects a
 * null protection config, then Init stores the raw code, message and number string. Init then
 * picks a translated template by code and fills it with values read from the config: play time,
 * the allowed play window or payment limits. An unknown code only logs, and Create then returns
 * null, so any instance it hands out has describe set.
 */
using UnityEngine;
using Valdedor.AntiAddiction;


public class  AntiAddictionData  {

	public string message {
        set;
        get;
    }
    public int errorCode {
        set;
        get;
    }
    public string numbers {
        set;
        get;
    }
    public string describe {
        set;
        get;
    }

    /// <summary>
    /// Returns true only for a known code. describe is left unset otherwise.
    /// </summary>
    public bool Init(int code, string msg, string num, Yodo1U3dImpubicProtectConfig protectConfig) {

        bool known = false;
        
        // These are stored before the switch, so they are set even for an unknown code, but Create
        // discards that instance.
        message = msg;
        errorCode = code;
        numbers = num;

        
        switch (errorCode){
            //通知用户游戏时长
		    case AntiAddctionConstants.REACH_GAME_TIME:
                

                int playTime = protectConfig.GetPlaytimeTemplete().Playtime;

                // Seconds to hours with two truncated hundredths. 5400 gives "1.50" and 3630 gives
                // "1.01".
                int playHour =  playTime / 3600;
                // Taking the remainder before multiplying keeps the intermediate below 360000.
                int playProgress =(playTime % 3600 * 100) / 3600;

                // D2 pads the hundredths to two digits. Without it, 3630 would read "1.1" instead
                // of "1.01".
                string time = playHour.ToString() + "." + playProgress.ToString("D2");

                

                describe = string.Format( Strings.antiIndulged_Times_2.Translation  , time);

			    known = true;

			    break;
            //超过可游戏时间
		    case AntiAddctionConstants.BAN_GAME_TIME:
                // The template gets the allowed window's start and end as its first and second
                // arguments.
                describe =  string.Format( Strings.antiIndulged_Times_1.Translation  , protectConfig.GetPlayhourstemplete().TimeStart,
                    protectConfig.GetPlayhourstemplete().TimeEnd);

                known = true;

			    break;
            //一次购买金额大于10元
		    case AntiAddctionConstants.BAN_PAY:
                describe = Strings.antiIndulged_Buy_2.Translation;

                known = true;

			    break;
            //超过单次上限
		    case AntiAddctionConstants.MORE_SINGLE_LIMIT:
                // The per-purchase cap fills the first placeholder and the total cap the second.
                describe =  string.Format(Strings.antiIndulged_Buy_1.Translation ,
                        protectConfig.GetPaymentTemplate().AmountMaxPer,
                        protectConfig.GetPaymentTemplate().AmountMaxTotal);

                known = true;

			    break;
            //超过累计上限
		    case AntiAddctionConstants.MORE_ACCUMULATIVE_LIMIT:
                // The accumulative limit uses the same text and values as the single limit.
                describe = string.Format(Strings.antiIndulged_Buy_1.Translation,
                    protectConfig.GetPaymentTemplate().AmountMaxPer,
                    protectConfig.GetPaymentTemplate().AmountMaxTotal);

                known = true;

			    break;
		    default:
                Debug.Log("没有与防沉迷code对应的键值");
                
			    break;
        }

        return known;
    }

    /// <summary>
    /// Returns null when the config is missing or the code is unknown.
    /// </summary>
    public static AntiAddictionData Create(int code, string msg, string number, Yodo1U3dImpubicProtectConfig protectConfig) {

        // This is checked before Init, which dereferences the config in four of its five known
        // cases.
        if (protectConfig == null) {
            return null;   
        }

        AntiAddictionData data = new AntiAddictionData();

        if (data.Init(code, msg, number, protectConfig))
        {
            return data;
        }
        else {
            return null;
        }

    }
}
