/*
 * Keeps a pooled set of leaf objects under this transform. Init returns any existing leaves to the
 * TrashMan pool, then spawns numberOfLeafs blue leaves. Roughly half start idle at a random point
 * in their animation and the rest are disabled. Update then advances every tracked leaf by the
 * frame time.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeafManager : zfMonoBehaviourSingleton<LeafManager>{
    public int numberOfLeafs;
    public RectTransform ValidArea;
    public RectTransform SafeArea;

    private List<LeafGO> leafs = new List<LeafGO>();

    public void Init() {
        // Old leaves are despawned and forgotten first, so calling Init again replaces the set
        // instead of growing it.
        List<GameObject> leafGoList = new List<GameObject>();
        foreach(var leaf in leafs)
        {
            leafGoList.Add(leaf.gameObject);
        }

        for (int i = 0; i < leafGoList.Count; i++)
        { 
            TrashMan.despawn(leafGoList[i]);
        }
        
        leafs.Clear();

        for (int i = 0; i < numberOfLeafs; i++)
        { 
            LeafGO leafGo = TrashMan.spawn(Prefabholder.Instance.GetBlueLeaf(), new Vector3(), new Quaternion()).GetComponent<LeafGO>();
            leafs.Add(leafGo);
            leafGo.transform.SetParent(transform);
            if (Random.value < 0.5)
            {
                leafGo.Idle();
                leafGo.Animator.playbackTime = leafGo.Animator.GetCurrentAnimatorStateInfo(0).length * Random.value;
            }
            else
            {
                leafGo.Disable();
            }
        }
    }

    public void Update() {
        foreach(LeafGO leaf in leafs){
            leaf.UpdateTime(Time.deltaTime);
        }
    }

}
