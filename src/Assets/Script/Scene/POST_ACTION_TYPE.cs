/// <summary>
/// 通信が成功した後の動作 (ConnectionRequest.postAction)
/// </summary>
public enum POST_ACTION_TYPE
{
	ACTION = 0,		// 何もしない (既定)
	CALLBACK,		// postTarget に OnNetworkCallback(ConnectionRequest) を送る。キャンセル時は OnCancelNetworkCallback
	LOADING,		// 何もしない (読み込み中の通信)
}
