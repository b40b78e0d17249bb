/*
 * Pools BulletView objects by type and passes their hit and end callbacks on as events.
 * CauseBullet reuses an inactive pooled bullet of type T or creates one from the prefab whose
 * bulletName matches T's class name. It stores the AttackData for that bullet, hooks the callbacks
 * and starts it. The returned index is the bullet's position in the pool, which onBulletEnd also
 * reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BulletManager : MonoBehaviour
{
	[Serializable]
	public class OriginalBulletData
	{
		/// <summary>
		/// Must equal the class name of the BulletView subtype for CauseBullet to find this prefab.
		/// </summary>
		public string bulletName;
		public BulletView bullet;
	}

	[SerializeField]
	private Transform m_bulletParent;

	[SerializeField]
	private List<OriginalBulletData> originalBulletDatas;

	private List<BulletView> mBullets = new List<BulletView>();

	[SerializeField]
	private Transform m_bulletStartMarker;

	public delegate void OnBulletCauseDamage(AttackData _attackData);
	public delegate void OnBulletEnd(int _index);
	public event OnBulletCauseDamage onBulletCauseDamage;
	public event OnBulletEnd onBulletEnd;

	// データをもたせたかったのでDictionaryを使います.
	Dictionary<BulletView, AttackData> attackDatas = new Dictionary<BulletView, AttackData>();

	public Vector3 bulletMarkerWorldPos
	{
		get
		{
			return m_bulletStartMarker.position;
		}
	}

	public int CauseBullet<T>(string _bulletPattern, AttackData _attackData) where T: BulletView
	{
		Type bulletType = typeof(T);
		// Only bullets whose isActive is false are reused; each bullet sets that flag itself, as
		// BulletView_NoTime does.
		BulletView newBullet = this.mBullets.Where(_bullet => _bullet is T && !_bullet.isActive).FirstOrDefault();

		string bulletName = bulletType.Name;
		Debug.Log(bulletName);

		if (newBullet == null)
		{
			OriginalBulletData originalBulletData = originalBulletDatas.Find(_bulletdata => _bulletdata.bulletName == bulletName);
			if (originalBulletData == null) { return -1; }

			T bullet = originalBulletData.bullet as T;
			if (bullet == null) { return -1; }

			newBullet = Instantiate<T>(bullet, m_bulletParent);
			if (newBullet == null) { return -1; }

			this.mBullets.Add(newBullet);
		}

		// If the attack data has no rigidbody, the bullet's own is used.
		if(_attackData.rigidbody2d == null)
		{
			_attackData.rigidbody2d = newBullet.bulletRigidbody2D;
		}

		// A reused bullet has its earlier attack data replaced.
		if (!attackDatas.ContainsKey(newBullet))
		{
			attackDatas.Add(newBullet, _attackData);
		}
		else
		{
			attackDatas[newBullet] = _attackData;
		}


		int bulletIndex = mBullets.IndexOf(newBullet);
		// The callbacks are assigned, not added, so each bullet reports only to this manager.
		newBullet.OnEnd = OnEndBullet;
		newBullet.OnHit = OnHitBullet;
		newBullet.StartBullet();

		return bulletIndex;
	}

	private void OnEndBullet(BulletView _bullet)
	{
		if (onBulletEnd != null)
		{
			int index = mBullets.IndexOf(_bullet);
			onBulletEnd(index);
		}
	}

	private void OnHitBullet(BulletView _bullet)
	{
		if (onBulletCauseDamage != null)
		{
			AttackData attackData = null;
			bool success = attackDatas.TryGetValue(_bullet, out attackData);

			// A hit from a bullet with no stored attack data is dropped.
			if(attackData == null || !success) { return; }

			onBulletCauseDamage(attackData);
		}
	}

	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}
}
