/*
 * Loads one sprite per job type from textures under image/Battle, one load at a time, and hands it
 * to callers through callbacks. Get adds the caller's callback to a per-job delegate. If the
 * sprite is already pooled, the callback fires at once; otherwise the job is queued and a load
 * starts only when none is running. OnLoaded pools the result under the job at the head of the
 * queue, fires and clears that job's callbacks, removes that job from the queue and starts the
 * next queued job.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class PlayerAttackEggResourcePool
{
		public static void Get( GameClass.eJobType _job_type, System.Action< Sprite > _callback_sprite )
		{
			if( !m_request_callback_que.ContainsKey( _job_type ) )
			{
				m_request_callback_que.Add( _job_type, null );
			}
			// Callbacks accumulate, so several callers waiting on the same job are all served by
			// one load, and CauseCallBack resets the entry to null after firing.
			m_request_callback_que[ _job_type ] += _callback_sprite;

			// プールにある
			if( m_pool.ContainsKey( _job_type ) )
			{
				CauseCallBack( _job_type );
				return;
			}
			// プールに無いので読みに行く
			
			// まだ一度も読み込みに行ってないので登録して走る
			m_request_que.Add( _job_type );
			// Only one load runs at a time, and OnLoaded starts the next queued job when the
			// running one ends.
			if( m_current != null ){ return; }	// 走っている読み込みがあるので後続に任せる。
			
			StartLoad( _job_type );
		}

		private static void StartLoad( GameClass.eJobType _job_type )
		{
			// If the table lookup yields null or empty, nothing loads and the job's callbacks stay
			// registered.
			string sprite_name = JOB_SPRITE_NAMES.GetDataFromList( (int)_job_type );
			if( string.IsNullOrEmpty( sprite_name ) ){ return; }

			// OnLoaded treats the finished texture as belonging to the job at index 0 of
			// m_request_que.
			m_current = new ResourceManager.ResourceLoadQue< Texture2D >( "image/Battle", sprite_name, OnLoaded );
			Singleton< ResourceManager>.Instance.Load< Texture2D >( m_current );
		}

		private static void OnLoaded( Texture2D _texture )
		{
			if( _texture == null )	// 失敗
			{
				GameClass.eJobType failed_type = m_request_que.GetDataFromList( 0 );
				// Every copy of the job is removed, because Get adds the job again on each call
				// while a load is still running.
				m_request_que = m_request_que.Where( (_item) => {return _item != failed_type; } ).ToList();
				m_current = null;
				if( m_request_que.Count > 0 )
				{
					StartLoad( m_request_que.GetDataFromList( 0 ) );
				}
				return;
			}

			// Spriteに変換して返します
			Sprite sprite = Sprite.Create( _texture, new Rect( 0, 0, _texture.width, _texture.height ), new Vector2( 0.5f, 0.5f ) );


			// 要求したリソース取得しました
			GameClass.eJobType job_type = m_request_que.GetDataFromList( 0 );
			if( !m_pool.ContainsKey( job_type ) )
			{
				m_pool.Add( job_type, null );
			}
			m_pool[ job_type ] = sprite;
			
			// 取得したものをキューから消して詰める
			m_request_que = m_request_que.Where( (_item) => {return _item != job_type; } ).ToList();
			
			// プール取り出しactionあったら取り出して
			CauseCallBack( job_type );
			
			// 実行中きゃんせん
			m_current = null;

			// リソース取得がまだ残っていたら次を取得しに行く
			if( m_request_que.Count > 0 )
			{
				StartLoad(  m_request_que.GetDataFromList( 0 ) );
			}
		}

		private static void CauseCallBack( GameClass.eJobType _job_type )
		{
			if( !m_request_callback_que.ContainsKey( _job_type ) ){ return ; } // 何も予約していない

			m_request_callback_que[ _job_type ].Execute_Action( m_pool.GetDataFromDictionary( _job_type ) );
			
			m_request_callback_que[ _job_type ] = null;
		}

		/// <summary>
		/// Indexed by the int value of the job type, and indices 0 and 1 both give the same sprite
		/// name.
		/// </summary>
		private static readonly string[] JOB_SPRITE_NAMES =
		{
			"EGG_OMN",
			"EGG_OMN",
			"EGG_ATK",
			"EGG_SPD",
			"EGG_DEF",
			"EGG_MGC",
		};
		/// <summary>
		/// 読み込んだ格納
		/// </summary>
		private static Dictionary< GameClass.eJobType, Sprite > m_pool = new Dictionary< GameClass.eJobType, Sprite >();
		/// <summary>
		/// 取得予約コールバック情報
		/// </summary>
		private static Dictionary< GameClass.eJobType, System.Action< Sprite > > m_request_callback_que = new Dictionary< GameClass.eJobType, System.Action< Sprite > >();
		/// <summary>
		/// リクエストキュー
		/// </summary>
		private static List< GameClass.eJobType > m_request_que = new List< GameClass.eJobType >();
		/// <summary>
		/// 実行中のキュー
		/// </summary>
		private static ResourceManager.ResourceLoadQue< Texture2D > m_current = null;
}
