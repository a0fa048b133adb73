/*
 * Tracks which window is current and keeps a history list so SwitchBack can return to the previous
 * window. Show makes a window current and appends it to the history. Switch hides the current
 * window first but leaves it in the history, which is what Back later returns to.
 */
using UnityEngine;
using System.Collections.Generic;


public class WindowsHandler
{
    public static WindowsHandler Instance = new WindowsHandler();


    IWindow m_current_window = null;

    List<IWindow> m_windows_history = new List<IWindow>();

    public virtual void Activate() { }
    public virtual void Deactivate() { }


    IWindow GetPrevWindow()
    {
        IWindow p = null;
        // Returns the last entry. After SwitchBack has removed the current window, this is the
        // previous window, even when it is the only one left.
        if (m_windows_history.Count > 0)
        {
            p = m_windows_history[m_windows_history.Count - 1];
        }
        else
        {
            p = null;
        }

        return p;
    }

    /// <summary>
    /// Example: Show A and then Switch B leave [A, B]; SwitchBack removes B, takes A off the end
    /// and shows it again, ending with [A] and A current.
    /// </summary>
    public virtual void SwitchBack()
    {
        // Removes only the first matching entry, so a window shown twice keeps one more entry in
        // the list.
        m_windows_history.Remove(m_current_window);

        m_current_window = null;

        IWindow window = GetPrevWindow();
        // Show appends the window again, so its existing last entry is taken out first.
        if (window != null)
        {
            m_windows_history.RemoveAt(m_windows_history.Count - 1);
            Show(window);
        }
    }
    public virtual void Back()
    {
        // Requires a current window; SwitchBack itself hides nothing, so Back hides the window
        // first.
        m_current_window.Hide();

        SwitchBack();
    }
    public void RemoveWindow(IWindow window)
    {
        if (window == m_current_window)
        {
            m_current_window = null;
        }

        // Unlike Close, this does not hide the window.
        m_windows_history.Remove(window);

    }
    public virtual void Close(IWindow window)
    {

        if (window == m_current_window)
        {
            CloseCurrent();
            return;
        }
        

        window.Hide();
        m_windows_history.Remove(window);


    }

    public virtual void CloseCurrent()
    {
        

        if (m_current_window == null)
            return;


        m_current_window.Hide();

        m_windows_history.Remove(m_current_window);

        m_current_window = null;
    }
    public virtual void Show(IWindow window)
    {
        m_current_window = window;

        m_current_window.Show();

        m_windows_history.Add(m_current_window);
    }
    public virtual void Switch(IWindow window)
    {
        if (m_current_window!=null)
        m_current_window.Hide();

        Show(window);
    }

    public IWindow GetCurrent()
    {
        return m_current_window;
    }

    public bool HasCurrent()
    {
        return m_current_window != null;
    }
}
