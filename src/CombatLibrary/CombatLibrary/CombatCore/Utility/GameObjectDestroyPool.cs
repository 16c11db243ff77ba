/*
 * Spreads GameObject destruction across frames. DestroyObject deactivates an object and queues it.
 * UpdateDelete, registered on StaticUpdater's render update when the singleton is built, destroys
 * at most maxCount queued objects per call. RomoveDestroyObject takes an object out before its
 * turn, and Dispose unregisters the update and destroys whatever is still queued at once.
 */
using System.Collections.Generic;
using UnityEngine;
using Utility;

namespace CombatLibrary.CombatLibrary.CombatCore.Utility
{
    /// <summary>
    /// 销毁队列
    /// </summary>
    public class GameObjectDestroyPool:Singleton<GameObjectDestroyPool>
    {
        //待销毁的UnityEngine.Object对象队列
        BetterList<UnityEngine.GameObject> pool = new BetterList<GameObject>();
        //把需要销毁的对象放在一起
        List<UnityEngine.GameObject> _removeGameObjecet = new List<UnityEngine.GameObject>();
        //一帧最大销毁数目
        int maxCount = 1;

        public GameObjectDestroyPool()
        {
            StaticUpdater.Instance.AddRenderUpdateCallBack(UpdateDelete);
        }

        /// <summary>
        /// 从销毁队列里删除
        /// </summary>
        /// <param name="goObj"></param>
        public void RomoveDestroyObject(GameObject goObj)
        {
            // Both the waiting queue and the removal list are checked; the object stays
            // deactivated.
            if (pool.Contains(goObj))
            {
                pool.Remove(goObj);
            }
            if (_removeGameObjecet.Contains(goObj))
            {
                _removeGameObjecet.Remove(goObj);
            }
        }


        /// <summary>
        /// 销毁单个对象
        /// </summary>
        /// <param name="goObj"></param>
        public void DestroyObject(UnityEngine.GameObject goObj)
        {
            // Null or already queued objects are ignored, so each object is queued once. It is
            // hidden immediately, but destruction waits for its turn.
            if(pool.Contains(goObj)||goObj==null)
            {
                return;
            }
            goObj.SetActive(false);
            pool.Add(goObj);
        }

        /// <summary>
        /// 立即销毁对象
        /// </summary>
        /// <param name="goObj"></param>
        public void ImmediatelyDestroyObject(UnityEngine.GameObject goObj)
        {
            // Unity's bool test also skips objects that were already destroyed. Object.Destroy
            // takes effect at the end of the current frame.
            if (!goObj)
            {
                return;
            }
            UnityEngine.GameObject.Destroy(goObj);
        }

        public override void Dispose()
        {
            StaticUpdater.Instance.RemoveRenderUpdateCallBack(UpdateDelete);
            // Objects still queued are destroyed now, since no further updates run once the
            // callback is removed.
            for (int i = 0; i < pool.Count; ++i)
            {
                ImmediatelyDestroyObject(pool[i]);
            }
            pool.Clear();
            base.Dispose();
        }
        /// <summary>
        /// 每帧调用
        /// </summary>
        public void UpdateDelete()
        {
            _removeGameObjecet.Clear();
            int count = 0;
            // Moves up to maxCount objects from the front of the queue into the removal list.
            // Decrementing i after RemoveAt keeps the next item from being skipped. With maxCount
            // 1, three queued objects take three updates.
            for (int i = 0; i < pool.Count; ++i)
            {
                if (count < maxCount)
                {
                    _removeGameObjecet.Add(pool[i]);
                    pool.RemoveAt(i);
                    i--;
                    count++;
                }
                else
                {
                    break;
                }
            }

            int loopCount = 0;
            // The cap of maxCount + 20 bounds how many destroys one update performs.
            while (_removeGameObjecet.Count > 0 && loopCount < maxCount + 20)
            {
                ++loopCount;
                GameObject go = _removeGameObjecet[0];

                ImmediatelyDestroyObject(go);
                _removeGameObjecet.RemoveAt(0);
            }
        }
    }
}
