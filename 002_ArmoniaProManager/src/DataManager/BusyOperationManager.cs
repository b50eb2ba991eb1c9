/*
 * Tracks nested busy operations with a counter in one lazily created shared instance and notifies
 * subscribers through RaiseBusyStatus; each push is meant to be matched by a pop.
 */
using System;
using PowersoftSDK.ArmoniaProMan.Common.Interfaces;

namespace ArmoniaProManager.DataManager;

public class BusyOperationManager : IBusyOperationManager
{
	private int m_counter;

	private static BusyOperationManager m_stance;

	public bool DoingBusyOperation => m_counter > 0;

	public static BusyOperationManager Istance
	{
		get
		{
			return m_stance ?? (m_stance = new BusyOperationManager());
		}
	}

	public event EventHandler<bool> RaiseBusyStatus;

	private BusyOperationManager()
	{
	}

	private void evaluateRaiseBusyStatus()
	{
		// Raises only when the count is 0 or 1. A push from 0 to 1 or a pop from 2 to 1 sends
		// true, and reaching 0 sends false. Counts of 2 or more raise nothing.
		if (m_counter <= 1)
		{
			this.RaiseBusyStatus?.Invoke(this, m_counter == 1);
		}
	}

	public int PushBusyOperation()
	{
		m_counter++;
		evaluateRaiseBusyStatus();
		return m_counter;
	}

	public int PopBusyOperation()
	{
		if (m_counter > 0)
		{
			m_counter--;
		}
		evaluateRaiseBusyStatus();
		return m_counter;
	}

	public void ClearStack()
	{
		m_counter = 0;
		evaluateRaiseBusyStatus();
	}
}
