/*
 * Contract for anything that can show a page by index.
 */
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public interface IPage
    {
        void ShowPage(int index);
    }
}
