/*
 * First scene. Init sends two server requests, INIT and GET_ALL, and waits for both replies. It
 * then sets up purchasing from the shop data, initialises and batch-downloads resources, loads
 * text, and starts the interstitial and video ad helpers before the base Init. When the fade-in
 * ends it waits one frame and changes to Title.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// 最初のシーン（お知らせ）
/// タイトルを開く前に必要なもの（サーバーの初期化と全データ取得、アセットバンドルの確認とダウンロード、
/// 広告と課金の準備、マスターデータの読み込み）を済ませて、タイトルへ切り替える
/// </summary>
public class Scene_Announce : SceneBase
{
	/// <summary>
	/// 通信が終わった数
	/// </summary>
	private int m_connectedCount = 0;

	public override IEnumerator Init()
	{
		m_connectedCount = 0;
		RequestConnection( CONNECTION_TYPE.INIT );
		RequestConnection( CONNECTION_TYPE.GET_ALL );
		// OnNetworkCallback raises the count by one per reply, so the loop ends once both requests
		// have answered.
		while( m_connectedCount < 2 )
		{
			yield return null;
		}

		// 課金の準備（サーバーの課金商品が揃ってから）
		GameObject root = Singleton<GameManager>.Instance.gameObject;
		// With no shop data, the purchase list is empty instead of null.
		var items = ( DB.mPaymentShopData ?? new SystemData.PaymentShopData[0] )
			.Select( _data => new IAPHelper.PurchaseItem( _data.productId, ProductType.Consumable ) ).ToList();
		IAPHelper.SetUp( root, string.Empty, items );

		yield return Singleton<ResourceManager>.Instance.Init();
		yield return Singleton<ResourceManager>.Instance.BatchABDownload();
		yield return StaticTextLoader.Initialize();

		// 広告の準備（サーバーの広告設定と広告の ID のマスターデータが揃ってから）
		InterstitialManager.SetUp( root ).Init();
		if( DB.mAdSetting != null )
		{
			if( DB.mAdSetting.movieRateNend > 0 ) NendMovieHelper.Init();
			if( DB.mAdSetting.movieRateMaio > 0 ) MaioHelper.Init();
		}
		yield return base.Init();
	}

	public override void OnEndFadeIn()
	{
		base.OnEndFadeIn();
		StartCoroutine( ChangeToTitle() );
	}

	IEnumerator ChangeToTitle()
	{
		// シーン切り替えが終わってから次へ
		yield return null;
		Singleton<SceneManager>.Instance.ChangeScene( SceneManager.eScene.Title );
	}

	void RequestConnection( CONNECTION_TYPE _type )
	{
		var req = new ConnectionRequest( _type, true );
		req.postAction = POST_ACTION_TYPE.CALLBACK;
		req.postTarget = transform;
		Singleton<NetManager>.Instance.RequestConnection( req );
	}

	private void OnNetworkCallback( ConnectionRequest _req )
	{
		m_connectedCount++;
	}
}
