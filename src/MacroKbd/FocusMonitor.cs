/*
 * Remembers the main window of the last other process that took keyboard focus, so switchBack can
 * return focus there. The constructor registers a UI Automation focus-changed handler that updates
 * the stored handle, and Dispose unregisters it.
 */
using System;
using System.Windows.Automation;
using System.Diagnostics;

namespace MacroKbd
{
	public class FocusMonitor : IDisposable
	{
		/// <summary>
		/// Main window handle recorded by OnFocusChanged; it stays zero until focus first lands in
		/// another process.
		/// </summary>
		IntPtr mwh = IntPtr.Zero;
		public FocusMonitor()
		{
			Automation.AddAutomationFocusChangedEventHandler(OnFocusChanged);
		}

		~FocusMonitor()
		{
			// RemoveAllEventHandlers removes every UI Automation handler in the process, not only
			// this one.
			Automation.RemoveAllEventHandlers();
		}

		/// <summary>
		/// Removes this monitor's handler; until then the automation registry keeps it alive.
		/// </summary>
		public void Dispose()
		{
			Automation.RemoveAutomationFocusChangedEventHandler(OnFocusChanged);
			GC.SuppressFinalize(this);
		}

		public void switchBack()
		{
			if (mwh != IntPtr.Zero)
			{
				AutomationElement e = AutomationElement.FromHandle(mwh);
				if (e != null)
					e.SetFocus();
			}
		}

	    private void OnFocusChanged(object sender, AutomationFocusChangedEventArgs e)
	    {
	        var element = sender as AutomationElement;
	        if (element != null)
	        {
	            try
	            {
	                using (var process = Process.GetProcessById(element.Current.ProcessId))
	                using (var current = Process.GetCurrentProcess())
	                {
	                    // When focus moves into this process's own main window, the stored handle
	                    // is left unchanged.
	                    if (process.MainWindowHandle != current.MainWindowHandle)
	                    {
	                        mwh = process.MainWindowHandle;
	                    }
	                }
	            }
	            catch (ElementNotAvailableException)
	            {
	            }
	        }
	    }
	}
}
