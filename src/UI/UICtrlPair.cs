using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Names to the controls of its own prefab: the first descendant of that name, breadth-first in
/// sibling order, without looking inside a nested control (a child with its own UICtrlPair).
/// </summary>
public class UICtrlPair : MonoBehaviour
{
    public GameObject GetCtrl(string name)
    {
        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(transform);
        while (queue.Count > 0)
        {
            Transform t = queue.Dequeue();
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                if (child.name == name)
                    return child.gameObject;
                if (child.GetComponent<UICtrlPair>() == null)
                    queue.Enqueue(child);
            }
        }
        return null;
    }

    public T GetCtrlComponent<T>(string name) where T : Component
    {
        GameObject go = GetCtrl(name);
        return go == null ? null : go.GetComponent<T>();
    }
}
