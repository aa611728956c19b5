/*
 * Static helpers that search a Transform hierarchy. They can find a descendant by name, collect
 * objects by layer in depth-first order, or walk up the ancestors to find one with a given name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace tool
{
    public class Finder
    {
        //////////遍历名称，能找到最近的那一个 返回
        //////////没有找到 返回null;
        public static Transform FindChildWithName(Transform parent, string Name)
        {
            // Direct children are checked first. After that, each child's subtree is searched in
            // child order, so a match under an earlier child is returned before a shallower match
            // under a later child.
            Transform child=parent.Find(Name);
            ////////没有在第一个孩子中找到，则对孩子继续寻找
            if (child == null)
            {
                for (int i = 0; i < parent.childCount; i++)
                {
                    child = FindChildWithName(parent.GetChild(i), Name);
                    ////////在某一个分支下面找到 跳出循环
                    if (child != null)
                    {
                        return child;
                    }

                }

            }
            return child;

        }
        /// <summary>
        /// The parent itself is included in the check, and matches are listed in depth-first order.
        /// </summary>
        public static GameObject[] FindWithLayer(Transform parent,LayerMask layer)
        {
            var list = new List<GameObject>();
            Traverse(parent, layer, list);
            return list.ToArray();
        }
        private static void Traverse(Transform current, LayerMask layer, List<GameObject> result)
        {
            // 判断当前 GameObject 的层是否匹配
            if (current.gameObject.layer.Equals((int)layer))
            {
                result.Add(current.gameObject);
            }
            for(int i = 0; i < current.childCount; i++)
            {
                Traverse(current.GetChild(i), layer, result);
            }
        }
        public static Transform FindParentWithName(Transform child, string Name)
        {
            // The starting transform is never compared, only its ancestors; reaching the root
            // without a match returns null.
            if (child.transform.parent == null)
            {
                return null;
            }
            else
            {
                if (child.transform.parent.name == Name)
                {
                    return child.transform.parent;
                }
                else
                {
                    return FindParentWithName(child.parent, Name);
                    
                }
            }
           
        }

    }
}
