/// <summary>
/// 通信の種類 (ConnectionRequest.type)。NetManager.ExecuteConnection が種類ごとの API を呼ぶ
/// </summary>
public enum CONNECTION_TYPE
{
	NONE = 0,

	// app
	INIT,					// app/initialize
	GET_ALL,				// app/get_all
	SET_USER_NAME,			// app/set_user_name
	GET_INFO,				// app/get_info

	// stage
	BEGIN_STAGE,			// stage/begin_stage
	UPDATE_STAGE,			// stage/update_stage
	FINISH_STAGE,			// stage/finish_stage
	GET_FIELD_BOX,			// stage/get_field_box
	USE_FIELD_ITEM,			// stage/use_field_item
	REVIVAL_STAGE,			// stage/revival_stage

	// gacha
	GET_GACHA,				// gacha/get_gacha
	DRAW_GACHA,				// gacha/draw

	// present
	PRESENT_RECEIVE,		// present/present_recieve
	PRESENT_RECEIVE_ALL,	// present/present_recieve_all
	PRESENT_CONDITION,		// present/present_condition
	PRESENT_TV,				// present/present_tv
	PRESENT_LOGIN_BONUS,	// present/present_login_bonus
	PRESENT_SNS_SHARE,		// present/present_sns_share

	// item / shop
	EXCHANGE_ITEM,			// app/exchange_item
	PURCHASE_SHOP,			// shop/purchase_shop
	PURCHASE_READY,			// Shop/purchase_before
	PURCHASE,				// Shop/purchase

	// ad
	PURE_AD_INTERSTITIAL,	// ad/get_interstitial

	// data move
	REGISTER_PASSWARD,		// app/data_move_register_pass
	CHECK_PASSWARD,			// app/data_move_check_pass
	DATA_MOVE,				// app/data_move_execute

	// event
	EVENT_BOSS_STAGE,		// event/get_boss_event
	EVENT_POINT_RANKING,	// event/get_all_ranking
	EVENT_POINT_REWARD,		// event/get_event_reward

	RESUME_APP,				// app/resume_app
}
