/*
 * Numeric error codes grouped by range: 101 to 102 transport and parsing, 150 to 162 general
 * account and battle failures, 200 to 208 friends, 220 to 234 season and league, 250 team switch,
 * 280 to 290 IAP validation, then 300 and 310 to 311.
 */
using SyreVik.Framework;

namespace SyreVik.Network
{
	/// <summary>
	/// Values are ints; casting an unlisted integer still succeeds and gives an unnamed value.
	/// </summary>
	public enum NetworkErrorCode
	{
		//各種網路相關錯誤
        ERR_WWW = 101,                                  //WWW錯誤
        ERR_DESERIALIZE_JSON = 102,

		//各種通用錯誤
		ERR_NEED_LOGIN = 150,                           //未登入
		/// <summary>
		/// The general block runs unbroken from 150 to 162.
		/// </summary>
		ERR_HANDLER_FAILED = 151,
        ERR_NEW_USER_FAILED = 152,                      //創建使用者失敗
        ERR_NEW_CHARACTER_FAILED = 153,                 //創立角色失敗
        ERR_UPDATE_CHARACTER_FAILED = 154,              //更新角色失敗
        ERR_ACCOUNT_FAILED = 155,                       //帳號相關 (通用)
        ERR_INVALID_BATTLE = 156,                       //記錄不存在
        ERR_JOIN_BATTLE_FAILED = 157,                   //開始失敗
        ERR_UPDATE_USER_FAILED = 158,                   //更新使用者失敗
        ERR_UPDATE_TEAM_FAILED = 159,                   //更新隊伍失敗
        ERR_NORMAL_GACHA_FAILED = 160,                  //正常召喚失敗
        ERR_RARE_GACHA_FAILED = 161,
        ERR_ACCOUNT_LOCKED = 162,                       //使用者被鎖定

		//好友系統
        ERR_GET_NOT_FRIEND_MEMBER_FAILED = 200,         //取得目前不是朋友的人失敗
        ERR_ADD_FRIEND_REQUEST_FAILED = 201,            //增加朋友請求失敗
        ERR_REMOVE_FRIEND_REQUEST_FAILED = 202,         //移去朋友請求失敗
        ERR_ADD_FRIEND_FAILED = 203,                    //增加朋友失敗
        ERR_REMOVE_FRIEND_FAILED = 204,                 //移去朋友失敗
        ERR_GET_FRIEND_REQUESTS_FAILED = 205,           //取得朋友請求失敗
        ERR_GET_FRIENDS_FAILED = 206,                   //取得朋友失敗
        ERR_SEARCH_FRIEND_FAILED = 207,                 //搜尋朋友失敗
        ERR_NO_FRIEND_SPACE = 208,

		//聯盟系統
        ERR_SEASON_GET_INFO_FAILED = 220,               //取得賽事失敗
        /// <summary>
        /// Season codes run 220 to 225 in the order get info, enroll, arrange, join, submit, claim.
        /// </summary>
        ERR_SEASON_ENROLL_FAILED = 221,
        ERR_SEASON_ARRANGE_SCHEDULE_FAILED = 222,
        ERR_SEASON_JOIN_BATTLE_FAILED = 223,
        ERR_SEASON_SUBMIT_RESULT_FAILED = 224,
        ERR_SEASON_CLAIM_REWARD_FAILED = 225,

        /// <summary>
        /// League codes 230 to 234 match the season ones without an enroll step, so the same action
        /// sits at a different offset: join is 223 for season but 232 for league.
        /// </summary>
        ERR_LEAGUE_GET_INFO_FAILED = 230,
        ERR_LEAGUE_ARRANGE_SCHEDULE_FAILED = 231,
        ERR_LEAGUE_JOIN_BATTLE_FAILED = 232,
        ERR_LEAGUE_SUBMIT_RESULT_FAILED = 233,
        ERR_LEAGUE_CLAIM_REWARD_FAILED = 234,

		//team change
        ERR_SWITCH_TEAM_FAILED = 250,

		//IAP validate
        ERR_IAP_VERIFY_FAILED = 280,
        /// <summary>
        /// The IAP block is contiguous, so a code belongs to it exactly when it lies between 280
        /// and 290.
        /// </summary>
        ERR_IAP_RECEIPT_PARSE_FAILED = 281,
        ERR_IAP_TRANSACTION_ID_DUPLICATE = 282,
        ERR_IAP_PRODUCT_ID_FAILED = 283,
        ERR_IAP_CREATE_ORDER_FAILED = 284,
        ERR_IAP_SAVE_ORDER_FAILED = 285,
        ERR_IAP_ORDER_NOT_FOUND = 286,
        ERR_IAP_ORDER_CLOSED = 287,
        ERR_IAP_UPDATE_ITEM_FAILED = 288,
        ERR_IAP_STORE_TYPE_FAILED = 289,
        ERR_IAP_REFRESH_CASH_FAILED = 290,

		//UnityJSON Client
		ERR_UJ_GET_TOKEN_FAILED = 300,

		/// <summary>
		/// The two expansion limits sit at 310 and 311, apart from the UnityJSON code at 300.
		/// </summary>
		ERR_FRIEND_EXPAND_MAX = 310,//"Friend Count Already Expand Max."
		ERR_STORAGE_EXPAND_MAX = 311,//"Storage Count Already Expand Max."
	}
}
