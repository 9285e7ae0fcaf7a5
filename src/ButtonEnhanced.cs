using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// UI button whose handler UIManager binds; a null handler only plays the click.
/// </summary>
public sealed class ButtonEnhanced : MonoBehaviour, IPointerClickHandler
{
    public Action _method { get; set; }

    public void OnPointerClick(PointerEventData eventData)
    {
        AudioManager.Instance.Button();
        if (null != _method) _method();
    }
}
