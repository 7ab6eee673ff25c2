/*
 * Transform and GameObject helpers: growing a transform's hierarchy capacity, instantiating a
 * clone under a parent, and reordering a parent's children by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace Rs2
{
    public class Unity
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void setHierarchyCapacity(Transform t, int capacity)
        {
            // Capacity only grows: a current 64 with a request of 32 stays 64.
            t.hierarchyCapacity = Mathf.Max(t.hierarchyCapacity, capacity);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static GameObject instantiate(GameObject go, Transform parent)
        {
            // The clone takes the parent's world position and rotation and becomes its child, then
            // its local scale is reset to Vector.one3.
            GameObject instantiated = GameObject.Instantiate(go, parent.position, parent.rotation, parent);
            instantiated.transform.localScale = Vector.one3;

            return instantiated;
        }
        
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void sortChildrenByName(Transform parent, bool isAscending = true)
		{
            // 자식들을 리스트로 이동
			Comparison<Transform> comparison = (t1, t2) => isAscending ? t1.name.CompareTo(t2.name) : t2.name.CompareTo(t1.name);
		    var tempList = new List<Transform>();
		    // Children are taken from last to first, so removing one does not shift the indices
		    // still to be visited.
		    for (int i = parent.childCount - 1; i >= 0; i--)
		    {
		        var child = parent.GetChild(i);
		        // Setting parent to null keeps each child's world position while it waits at the
		        // scene root.
		        child.parent = null;
		        tempList.Add(child);
		    }
		 
		    // 재배치
		    tempList.Sort(comparison);
		 
		    // Names are compared with string.CompareTo, which is culture-sensitive, and List.Sort
		    // is not stable, so equally named children may come back in any order. Reattaching in
		    // list order appends each child to the end, which sets the final sibling order.
		    for (int i = 0; i < tempList.Count; i++)
		    {
		        var child = tempList[i];
		        child.parent = parent;
		    }
        }
    }
}
