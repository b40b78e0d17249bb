/*
 * Serializable entry pairing an asset bundle name with a version number and source folder name.
 */
using UnityEngine;

[System.Serializable]
public class ABInfo
{
	public int ver = 0;//これの変更が生じたら「これの包含する」アセットもアップロードしなおさなければならない
	public string ab_name = string.Empty;
	public string folder_name = string.Empty;//ここに書かれたフォルダ内にあるすべてのファイルが対象AB化対象。ゆえにフォルダ直下にはテクスチャ・マテリアル等、ひとつのPrefabに同時に使われるデータを格納するように。
}
