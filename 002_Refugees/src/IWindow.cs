/*
 * Declares showing and hiding a window and binding callbacks to both.
 */
using System;
using UnityEngine;

public interface IWindow
{
    void Show();
    void Hide();
    void BindOnShow(Action action);
    void BindOnHide(Action action);
}
