/*
 * Keeps the friend list from a server response. InitFriend replaces the list with
 * res["data"]["list"].list, and DataManager.Clear empties it.
 */
using System.Collections.Generic;

/// <summary>
/// 好友列表（game/egg/friends）
/// </summary>
public class FriendManager
{
    static FriendManager instance;

    public List<JSONObject> friends = new List<JSONObject>();

    public static FriendManager GetInstance()
    {
        if (instance == null)
        {
            instance = new FriendManager();
        }
        return instance;
    }

    public void InitFriend(JSONObject res)
    {
        friends = res["data"]["list"].list;
    }
}
