/*
 * Bridges a COM object's connection-point events to .NET delegates. The constructor keeps the
 * object's connection-point container, and the first add call runs Init to find the connection
 * point. Each add creates a new sink helper, registers it with Advise, and stores it with its
 * cookie and delegate. Each remove finds the first helper holding an equal delegate and
 * unregisters it. Removing the last helper releases the connection point, so a later add starts
 * over. Every add and remove locks on this instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices.ComTypes;
using System.Collections;
using System.Threading;

namespace LoggerServer
{
	internal sealed partial class IPurgeEvents_EventProvider : IPurgeEvents_Event, IDisposable
	{
		/// <summary>
		/// Set by the constructor; Init asks it for the connection point.
		/// </summary>
		private IConnectionPointContainer m_ConnectionPointContainer;

		/// <summary>
		/// One sink helper per subscribed delegate, across all three events. It is null before the
		/// first add and after the last removal.
		/// </summary>
		private ArrayList m_aEventSinkHelpers;

		/// <summary>
		/// Null means not connected, and each add checks it to decide whether to call Init.
		/// </summary>
		private IConnectionPoint m_ConnectionPoint;

		private void Init()
		{
			IConnectionPoint connectionPoint = null;
			// Identifies the event interface whose connection point is requested.
			Guid riid = new Guid(new byte[]
			{
				0xfb,
				246,
				184,
				236,
				18,
				148,
				222,
				71,
				144,
				131,
				104,
				38,
				79,
				132,
				80,
				145
			});
			m_ConnectionPointContainer.FindConnectionPoint(ref riid, out connectionPoint);
			m_ConnectionPoint = connectionPoint;
			// Created together with the connection point, so both are set and cleared as a pair.
			m_aEventSinkHelpers = new ArrayList();
		}

		public void add_PurgeLine(IPurgeEvents_PurgeLineEventHandler eventSink)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
					Init();
				IPurgeEvents_SinkHelper purgeEvents_SinkHelper =
					new IPurgeEvents_SinkHelper();
				int pdwCookie = 0;
				// Advise returns a cookie identifying this subscription. It is stored on the
				// helper so that remove can Unadvise exactly this one.
				m_ConnectionPoint.Advise(purgeEvents_SinkHelper, out pdwCookie);
				purgeEvents_SinkHelper.m_dwCookie = pdwCookie;
				purgeEvents_SinkHelper.m_PurgeLineDelegate = eventSink;
				m_aEventSinkHelpers.Add(purgeEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		public void remove_PurgeLine(IPurgeEvents_PurgeLineEventHandler eventSink)
		{
			Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers != null)
				{
					// Read before removal, so count <= 1 means the matched helper was the only
					// one. For example, with one subscriber the count is 1, and removing it tears
					// down the connection.
					int count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < count; i++)
					{
						IPurgeEvents_SinkHelper purgeEvents_SinkHelper =
							(IPurgeEvents_SinkHelper)m_aEventSinkHelpers[i];
						// Matching uses delegate equality and stops at the first hit, so a
						// delegate added twice must be removed twice.
						if (purgeEvents_SinkHelper.m_PurgeLineDelegate != null &&
							purgeEvents_SinkHelper.m_PurgeLineDelegate.Equals(eventSink))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(purgeEvents_SinkHelper.m_dwCookie);
							if (count <= 1)
							{
								// Releasing and nulling makes the next add call Init again and get
								// a fresh list.
								Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		public void add_PurgeDrive(IPurgeEvents_PurgeDriveEventHandler eventSink)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
					Init();
				IPurgeEvents_SinkHelper purgeEvents_SinkHelper =
					new IPurgeEvents_SinkHelper();
				int pdwCookie = 0;
				// Same subscription steps as add_PurgeLine, but only the PurgeDrive delegate is
				// set on this helper.
				m_ConnectionPoint.Advise(purgeEvents_SinkHelper, out pdwCookie);
				purgeEvents_SinkHelper.m_dwCookie = pdwCookie;
				purgeEvents_SinkHelper.m_PurgeDriveDelegate = eventSink;
				m_aEventSinkHelpers.Add(purgeEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		public void remove_PurgeDrive(IPurgeEvents_PurgeDriveEventHandler eventSink)
		{
			Monitor.Enter(this);
			try
			{
				// If nothing is subscribed, remove does nothing.
				if (m_aEventSinkHelpers != null)
				{
					int count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < count; i++)
					{
						IPurgeEvents_SinkHelper purgeEvents_SinkHelper =
							(IPurgeEvents_SinkHelper)m_aEventSinkHelpers[i];
						if (purgeEvents_SinkHelper.m_PurgeDriveDelegate != null &&
							purgeEvents_SinkHelper.m_PurgeDriveDelegate.Equals(eventSink))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(purgeEvents_SinkHelper.m_dwCookie);
							if (count <= 1)
							{
								Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		public void add_Purge(IPurgeEvents_PurgeEventHandler eventSink)
		{
			Monitor.Enter(this);
			try
			{
				if (m_ConnectionPoint == null)
					Init();
				IPurgeEvents_SinkHelper purgeEvents_SinkHelper =
					new IPurgeEvents_SinkHelper();
				int pdwCookie = 0;
				// Only the Purge delegate is set, so the other remove methods skip this helper.
				m_ConnectionPoint.Advise(purgeEvents_SinkHelper, out pdwCookie);
				purgeEvents_SinkHelper.m_dwCookie = pdwCookie;
				purgeEvents_SinkHelper.m_PurgeDelegate = eventSink;
				m_aEventSinkHelpers.Add(purgeEvents_SinkHelper);
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		public void remove_Purge(IPurgeEvents_PurgeEventHandler eventSink)
		{
			Monitor.Enter(this);
			try
			{
				if (m_aEventSinkHelpers != null)
				{
					int count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < count; i++)
					{
						IPurgeEvents_SinkHelper purgeEvents_SinkHelper =
							(IPurgeEvents_SinkHelper)m_aEventSinkHelpers[i];
						if (purgeEvents_SinkHelper.m_PurgeDelegate != null &&
							purgeEvents_SinkHelper.m_PurgeDelegate.Equals(eventSink))
						{
							m_aEventSinkHelpers.RemoveAt(i);
							m_ConnectionPoint.Unadvise(purgeEvents_SinkHelper.m_dwCookie);
							if (count <= 1)
							{
								Marshal.ReleaseComObject(m_ConnectionPoint);
								m_ConnectionPoint = null;
								m_aEventSinkHelpers = null;
							}
							break;
						}
					}
				}
			}
			finally
			{
				Monitor.Exit(this);
			}
		}

		/// <summary>
		/// RCWObj must implement IConnectionPointContainer, or the cast throws
		/// InvalidCastException.
		/// </summary>
		public IPurgeEvents_EventProvider(object RCWObj)
		{
			m_ConnectionPointContainer = (IConnectionPointContainer)RCWObj;
		}

		public void Dispose()
		{
			ReleaseEventSinks();
			GC.SuppressFinalize(this);
		}
	}
}
