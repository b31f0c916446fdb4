/*
 * Gives lazy, cached access to one T. It reuses the cached instance, or else the first one found
 * in the scene, or else a new GameObject named after T.
 */
using UnityEngine;

/// <summary>
/// 场景中唯一的 T：先在场景中查找，没有则新建一个以 T 命名的 GameObject
/// </summary>
public class ComponentSingleton<T> where T : MonoBehaviour
{
    private static T m_ins;

    public static T Ins
    {
        get
        {
            if (m_ins == null)
            {
                m_ins = Object.FindObjectOfType<T>();
            }

            if (m_ins == null)
            {
                m_ins = new GameObject(typeof(T).Name).AddComponent<T>();
            }

            return m_ins;
        }
    }
}
