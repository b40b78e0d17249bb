using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
/// <summary>
///     リソース管理クラス
/// </summary>
public class ResourceManager : Singleton<ResourceManager>
{
	public class ResourceLoadQue<T> : ILoadQue where T : UnityEngine.Object
	{
		string	mPath;
		string	mName;
		
		Action<T>	mAssetResultFunc;

		T		mAsset;
		bool	mIsDone;

		//==================================================
		//	カスタムプロパティ
		//==================================================
		public	T	asset	{ get { return mAsset; } }
		public	bool	isDone	{ get { return mIsDone; } }

		//==================================================
		//	コンストラクタ
		//==================================================
		public	ResourceLoadQue()
		{
		}
		public	ResourceLoadQue( string _path, string _name, Action<T> _assetResultFunc ) 
		{
			mPath  			= _path;
			mName  			= _name;
			mAssetResultFunc = _assetResultFunc;
		}

		//==================================================
		//	公開関数
		//==================================================

		/// <summary>
		///		データ設定
		///		※再利用する際に使用
		/// </summary>
		public	void		SetData( string _path, string _name, Action<T> _assetResultFunc )
		{
			mPath  			= _path;
			mName  			= _name;
			mAssetResultFunc = _assetResultFunc;

		}

		//--------------------------------------------------
		//		読み込んだアセットの転送
		//--------------------------------------------------
		public	void		CallBackResource( object _resource )
		{
			if( _resource == null )
			{
				ResourceManager.LogErr( "CallBackResource：引数のリソースがNULLです。コールバック処理を行えません。 ," + mPath + "," + mName );
				
			}

			T asset = default(T);	//	default(T) = (T)(object)null 型に適したnullを返す

			//	適切な型か、キャスト判定
			asset = _resource as T;
			
			//	MonoBehaviourの場合custromPathが拡張子のままだったりする
			if( asset == null && typeof(T).IsSubclassOf( typeof(Component) ) )
			{
				var go = _resource as GameObject;
				if( go != null )
				{
					asset = go.GetComponent<T>();
				}
			}

			//	キャスト判定
			if( asset == null )
			{
				ResourceManager.LogErr( "ロードアセットのタイプキャスト結果がNULLです。" + mPath + "," + mName + ",キャスト先：" + typeof( T ).Name );
			}


			//自信の情報を更新
			mAsset  = asset;
			mIsDone = true;

			//コールバックあるなら返しちゃいます
			if( mAssetResultFunc != null )
			{
				mAssetResultFunc( asset );
			}

		}


		//--------------------------------------------------
		//	「ILoadQue」のインターフェース
		//--------------------------------------------------
		public string	GetName(){ return mName; }
		public string	GetPath(){ return mPath; }
		public Type		GetResultType(){ return typeof(T); }
	}

	private interface ILoadQue
	{
		string GetPath();
		string GetName();
		Type GetResultType();
		void CallBackResource(object _resource);
	}


	//==================================================
	//		メンバ変数
	//==================================================
	private	List<ILoadQue>  mLoadQues = new List<ILoadQue>();		//	アセットの織り込み要求のリスト

	private	bool	m_isDoneUnloadAll = false;		//	全アンロード完了したか?

	public	bool	IsDoneUnloadAll { get { return m_isDoneUnloadAll; } }

	//__________________________________________________
	//		アセットロード関係
	private ILoadQue					mCurrentQue;				//	織り込み中の要求
	private AssetBundles.AssetBundleLoadAssetOperation	mCurrentOperation;		//	現在のアセットローディングオペレーション
	private ResourceRequest mCurrentResourceRequest;                //   現在のリソースロード時のインターフェース取得


	//==================================================
	//		データ処理関数
	//==================================================

	public System.Collections.IEnumerator Init()
	{
		m_isDoneUnloadAll = false;
		
		//バックグラウンドダウンロードURL
		AssetBundles.AssetBundleManager.SetSourceAssetBundleURL(DB.mAbDlUrl);

		//AssetBundleManger初期化
		yield return Init_ABManager();
	}

	private System.Collections.IEnumerator Init_ABManager()
	{
		bool successInitABManager = false;

		System.Collections.IEnumerator initABCoroutine = InitializeABManager();
		yield return initABCoroutine;
		successInitABManager = (bool)initABCoroutine.Current;
		
		while(!successInitABManager)
		{
			bool waitPopupResult = true;

			Popup_Common.PopupCommonParam param = new Popup_Common.PopupCommonParam
			{
				buttonType = Popup_Common.eButtonType.OkOnly,
				title = "確認",
				content = "読み込みに\n失敗しました。\n\n再試行します。",
				onPressOk = () =>
				{
					waitPopupResult = false;
				}
			};

			PopupQueHander popup = PopupManager.Instance.OpenError<Popup_Common>(param);

			while(waitPopupResult)
			{
				yield return null;
			}

			PopupManager.Instance.Close(popup);

			AssetBundles.AssetBundleManager.ClearAllDownLoadError();

			//AssetBundleManger初期化(リトライ)
			initABCoroutine = InitializeABManager();
			yield return initABCoroutine;
			successInitABManager = (bool)initABCoroutine.Current;

		}			
	}


	//==================================================
	//	AB「一括ダウンロード時」関数
	//==================================================

	public	IEnumerator		BatchABDownload()
	{
		bool successDownloadAB = false;
		
		//AB ダウンロード
		System.Collections.IEnumerator downloadABCoroutine = DownloadAB();
		yield return downloadABCoroutine;
		successDownloadAB = (bool)downloadABCoroutine.Current;
		
		while(!successDownloadAB)
		{
			
			bool waitPopupResult = true;

			Popup_Common.PopupCommonParam param = new Popup_Common.PopupCommonParam
			{
				buttonType = Popup_Common.eButtonType.OkOnly,
				title = "確認",
				content = "読み込みに\n失敗しました。\n\n再試行します。",
				onPressOk = () =>
				{
					waitPopupResult = false;
				}
			};

			PopupQueHander popup = PopupManager.Instance.OpenError<Popup_Common>(param);

			while(waitPopupResult)
			{
				yield return null;
			}

			PopupManager.Instance.Close(popup);

			downloadABCoroutine = DownloadAB();
			yield return downloadABCoroutine;
			successDownloadAB = (bool)downloadABCoroutine.Current;
		}
	}


	//--------------------------------------------------
	//		＜公開用＞AssetBundleManagerの初期化
	//--------------------------------------------------
	IEnumerator	InitializeABManager()
	{
		AssetBundles.AssetBundleLoadManifestOperation operation = AssetBundles.AssetBundleManager.Initialize();
		yield return operation;
		bool success = operation.GetAsset<AssetBundleManifest>() != null;
		yield return success;
	}

	public List<string> GetNeedBatchDlList()
	{
		return AssetBundles.AssetBundleManager.GetNeedDownloadAssetbundleList();
	}

	IEnumerator	DownloadAB()
	{
		List<string> needDlList = AssetBundles.AssetBundleManager.GetNeedDownloadAssetbundleList();	
		string error = string.Empty;
		if(needDlList.Count > 0)
		{
			SoundManager.LoadBgm(SoundManager.BGM_IDS.AB_DOWNLOAD);
			yield return new WaitUntil(() => SoundManager.IsLoadedAll);
			SoundManager.PlayBgm(SoundManager.BGM_IDS.AB_DOWNLOAD, 0, 0.5f, false);

			Singleton<SceneManager>.Instance.ChangeDownloadVisiblity(true);
			Singleton<SceneManager>.Instance.SetDownloadProgress(0);
			
			//Abダウンロード
			foreach(string ab_name in needDlList)
			{
				//バックグラウンドロードAB => こちらはアセットのみが別URLのやつを使用している
				AssetBundles.AssetBundleDownloadOnlyFromWebOperation operation = AssetBundles.AssetBundleManager.DownloadAssetBundle(ab_name);

				while(!operation.IsDone()){
					yield return null;
				}
				
				if(!string.IsNullOrEmpty(operation.error)){
					error = operation.error;
					break;
				}
				else{
					Debug.Log ("download end:" + ab_name);
					Singleton<SceneManager>.Instance.SetDownloadProgress(Mathf.CeilToInt(((float)(needDlList.IndexOf(ab_name) + 1) / (float)needDlList.Count) * 100));
				}

			}
			
			AssetBundles.AssetBundleManager.ClearAssetBundleDownloadList();

			if(string.IsNullOrEmpty(error))
			{
				Singleton<SceneManager>.Instance.SetDownloadProgress(100);
				yield return new WaitForSecondsRealtime(0.5f);
			}

			Singleton<SceneManager>.Instance.ChangeDownloadVisiblity(false);
		}
		SoundManager.StopBgm();
		
		//戻り値をブール型で返してあげる
		yield return (error == string.Empty);
	}


	//--------------------------------------------------
	//
	//		リソースロード
	//
	//--------------------------------------------------
	//----------------------------------------------------------------------------------------------
	/// <summary>
	///			リソースのローディング要求をします
	///		作成日：11/9/14
	/// </summary>
	/// <param name="_request"> リクエストクエリ </param>
	public void		Load<T>( ResourceLoadQue<T> _request ) where T : UnityEngine.Object
	{
		if( _request == null )
		{
			return;
		}

		//リストの末尾に資源織り込み要求を追加
		mLoadQues.Add( _request );	
	}

	private void	RetryLoad( ILoadQue _que )
	{
		//リストの末尾に資源織り込み要求を追加
		mLoadQues.Add( _que );	
	}

	private void	Awake()
	{
		
	}

	//==================================================
	//		Unity関数
	//==================================================
	void Update()
	{
		Update_AsyncLoad();
	}



	//==================================================
	//		内部関数
	//==================================================

	//--------------------------------------------------
	//		非同期リソースロード処理
	//--------------------------------------------------
	private void	Update_AsyncLoad()
	{
		
		//ロード中の物があるならまずはそれを待つ
        //「ロード中に呼び出された時の処理」と「キューから初めてロードする処理」に別れる。
		if( mCurrentQue != null )
		{
			if( mCurrentOperation != null )
			{
				Update_WaitABLoad();
			}
			else
			{
				Update_WaitResourcesLoad();
			}
			return;
		}
		
		//リストがカラなら処理しない
		if( !mLoadQues.Any() )
		{
			return;	
		}

		//まずはリストから要求を取り出す
		mCurrentQue = mLoadQues[ 0 ];

		
		//現在の状態を分析
		bool isABResource = this.isABResource( mCurrentQue.GetPath(), mCurrentQue.GetName() );	//AssetBundleのリソースか？
		bool isDlAnable = false;	//ダウンロードが可能な状態か？

		isDlAnable = !string.IsNullOrEmpty(AssetBundles.AssetBundleManager.BaseDownloadingURL);

		//各状態に合わせてロード処理を起動
		if( isABResource && isDlAnable ){
			AssetBundles.AssetBundleManager.ClearDownloadError(mCurrentQue.GetPath());	//念のためエラー用リストからAB名を消しておく
			if( !StartABLoad() ){
				StartResourcesLoad();
			}
		}else{
			StartResourcesLoad();
		}

		//ここからは実際のロード終了検出処理をUpdateで行います
		//※参考：Update_WatiABLoad、Update_WaitResourcesLoad
	}

	public void		UnLoad( string _abPath, string _abName )
	{
		//現在の状態を分析
		bool isABResource = this.isABResource( _abPath, _abName );	//AssetBundleのリソースか？
	
		//未使用アセットをアンロード
		Resources.UnloadUnusedAssets();

		//ABならさらにAB処理のアンロード
		if( isABResource ){
			if( string.IsNullOrEmpty( _abPath ) ){
				//名前がなければ処理しない
				return;
			}
			
			AssetBundles.AssetBundleManager.UnloadAssetBundle( _abPath );
		}
	}


	//--------------------------------------------------
	//		「リソースロード：Resources」処理
	//--------------------------------------------------
	private	void StartResourcesLoad()
    {
		string path = OKUtility.PathCombine(mCurrentQue.GetPath(), mCurrentQue.GetName());
        mCurrentResourceRequest = Resources.LoadAsync( path, mCurrentQue.GetResultType() );
    }

	void Update_WaitResourcesLoad()
	{
		//ロード完了待ち
		if (!mCurrentResourceRequest.isDone)
        {
            return;
        }

		if(mCurrentResourceRequest.asset == null)
		{
			OpenRetryConfirm();

			mLoadQues.Remove( mCurrentQue );	
		
			//キューをクリアする
			mCurrentQue	= null;
			mCurrentOperation = null;
            mCurrentResourceRequest = null;
		}
		else
		{
			//各クエリーが起動すべきコールバックを起動
			mCurrentQue.CallBackResource( mCurrentResourceRequest.asset );

			mLoadQues.Remove( mCurrentQue );

			//キューをクリアする
			mCurrentQue	= null;
            mCurrentResourceRequest = null;
		}

    }




	//--------------------------------------------------
	//		アセットバンドルロード処理
	//--------------------------------------------------
	private	bool	StartABLoad()
	{
		mCurrentOperation = null;
		
		//ロードオペレーションを取得する
		mCurrentOperation = AssetBundles.AssetBundleManager.LoadAssetAsync(
			mCurrentQue.GetPath(),	//AB指定位置
			mCurrentQue.GetName(),	//AB内部の指定位置
			mCurrentQue.GetResultType()	//結果データ型
		);

		if( mCurrentOperation == null ){
			return false;
		}
		

		//コルーチンとして登録する
		StartCoroutine( mCurrentOperation );

		//成功したことをそのままかえします
		return	true;
	}

	private void	Update_WaitABLoad()
	{
		//ロード完了待ち
		if (!mCurrentOperation.IsDone())
		{
			return;
		}


		//アセット型にキャストして取得
		object asset = mCurrentOperation.GetAsset<UnityEngine.Object>();
		if( asset == null )
		{
			OpenRetryConfirm();

				
			mLoadQues.Remove( mCurrentQue );	
		
			//キューをクリアする
			mCurrentQue		= null;
			mCurrentOperation = null;
		}
		else
		{
		
			//各クエリーが起動すべきコールバックを起動
			mCurrentQue.CallBackResource( asset );

			mLoadQues.Remove( mCurrentQue );

			//キューをクリアする
			mCurrentQue		= null;
			mCurrentOperation = null;
		}

		
	}
	
	//--------------------------------------------------
	//	リトライ確認ポップアップ表示
	//--------------------------------------------------
	private void OpenRetryConfirm()
	{
		//リトライ用に「Que」情報を保存
		var retryQue = mCurrentQue;

		PopupQueHander retryPopup = new PopupQueHander();

		Popup_Common.PopupCommonParam param = new Popup_Common.PopupCommonParam
		{
			buttonType = Popup_Common.eButtonType.OkOnly,
			title = "確認",
			content = "読み込みに\n失敗しました。\n\n再試行します。",
			onPressOk =	() =>
			{
				PopupManager.Instance.Close(retryPopup);
				this.RetryLoad(retryQue);
			}
		};

		retryPopup.OverrideQue( PopupManager.Instance.OpenError<Popup_Common>(param) );			
	}	



	
	//--------------------------------------------------
	//		アセットリソースだったかチェック
	//--------------------------------------------------
	private	bool	isABResource( string _abName, string _assetName )
	{
		return AssetBundles.AssetBundleManager.HavingABPathOnManifest( _abName, _assetName );		
	}





	//--------------------------------------------------
	//		「全アンロード」処理
	//--------------------------------------------------
	public System.Collections.IEnumerator ForceUnloadAll( System.Action _onEnd = null )
	{
		m_isDoneUnloadAll = false;
		
		//ロード要求中のものをすべてキャンセル
		if( mLoadQues.Count > 1 )
		{
			mLoadQues.RemoveRange( 1, mLoadQues.Count - 1 );	//リストの先頭からMax-1まで消す
		}
		
		//ロード中もキャンセル
		while( mCurrentQue != null )
		{
			yield return null;
		}
		//assetbundle全アンロード
		yield return AssetBundles.AssetBundleManager.ForceUnLoadAllAssetBundles();//AssetのAssetBundleの解放待ち。
		AssetBundles.AssetBundleManager.ResetAssetBundleManifest();

		//Assetのアンロード
		AsyncOperation operation = Resources.UnloadUnusedAssets();//Assetの解放待ち。Resourcesの解放待ち。
		
		while(!operation.isDone)
		{
			yield return null;
		}
		
		m_isDoneUnloadAll = true;

		NullCheckUtil.Execute_Action(_onEnd);
	}

	//--------------------------------------------------
	//		内部キャッシュの掃除
	//--------------------------------------------------
	public void CleanCache()
	{
		Caching.CleanCache();
	}

	//==================================================
	//		汎用関数群
	//==================================================
	//--------------------------------------------------
	//		デバッグ用表示
	//--------------------------------------------------
	[System.Diagnostics.Conditional("__DETAIL_RESOURCE_LOG__")]
	private static void LogDbg( object _message )
	{
		#if __DETAIL_RESOURCE_LOG__
		Debug.Log ("[ResourceManager]" + _message );
		#endif
	}

	//--------------------------------------------------
	//		エラー用表示
	//--------------------------------------------------
	private static void LogErr( object _message )
	{
	}
}
