/*
 * Reuses GameObjects instead of creating and destroying them, keeping one queue per object name in
 * pool. GetObject takes from the queue for go.name or instantiates a clone renamed to that name.
 * PutObject deactivates and enqueues an object under its name, or destroys it once the queue holds
 * MaxCount. Preload fills a queue with inactive clones. Because keys are names, pooled objects
 * must keep their given name, and Awake must run before any call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ObjectPool : MonoBehaviour
{
    public static ObjectPool instance;

    private Dictionary<string, Queue<GameObject>> pool;
    //每种对象最多缓存的数量
    private int maxCount = int.MaxValue;

    public int MaxCount
    {
        get { return maxCount; }
        // Negative values clamp to 0, which makes every PutObject destroy the object instead of
        // pooling it.
        set { maxCount = Mathf.Clamp(value, 0, int.MaxValue); }
    }

    private void Awake()
    {
        instance = this;
        pool = new Dictionary<string, Queue<GameObject>>();
    }

    //获取Obj
    public GameObject GetObject(GameObject go, Vector3 position, Quaternion rotation, Transform parent, Space space = Space.World)
    {
        if (!pool.ContainsKey(go.name))
        {
            pool.Add(go.name, new Queue<GameObject>());
        }

        if (pool[go.name].Count == 0)
        {
            // New instances get the parent and, like reused ones, take position in the given space.
            GameObject newObj = GameObject.Instantiate(go, position, rotation, parent);
            // Renaming drops the (Clone) suffix Unity adds, so the object files back under its
            // prefab's key.
            newObj.name = go.name;
            if (space == Space.Self)
            {
                newObj.transform.localPosition = position;
            }
            return newObj;
        }

        GameObject obj = pool[go.name].Dequeue();
        obj.transform.SetParent(parent);
        obj.SetActive(true);
        if (space == Space.World)
        {
            obj.transform.position = position;
        }
        else
        {
            obj.transform.localPosition = position;
        }
        
        // On reuse, rotation is always set as world rotation, while position follows space.
        obj.transform.rotation = rotation;

        return obj;
    }
    //释放性能 回收
    public void PutObject(GameObject go, float t = 0)
    {
        // Indexes the queue directly, so a queue for go.name must already exist from GetObject or
        // Preload; the delay t applies only on this destroy path.
        if (pool[go.name].Count >= MaxCount)
        {
            Destroy(go, t);
            return;
        }
        go.SetActive(false);
        pool[go.name].Enqueue(go);
    }

    //创建几个Obj
    public void Preload(GameObject go, int number, Transform parent)
    {
        if (!pool.ContainsKey(go.name))
        {
            pool.Add(go.name, new Queue<GameObject>());
        }

        for (int i = 0; i < number; i++)
        {
            GameObject newObj = GameObject.Instantiate(go, parent);
            newObj.name = go.name;
            // Preloaded clones start inactive and are activated by GetObject when taken.
            newObj.SetActive(false);
            pool[go.name].Enqueue(newObj);
        }
    }
}
