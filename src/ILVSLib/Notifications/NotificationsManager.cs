using System;
using System.Collections.Generic;

namespace ILVSLib.Notifications
{
	/// <summary>A panel or service that takes the application's notifications.</summary>
	public interface INotificationClient
	{
		bool HandleNotification(INotificationMessage message);
	}

	/// <summary>Hands every message to the registered clients, in the order they registered.</summary>
	public static class NotificationsManager
	{
		private static readonly List<INotificationClient> m_Clients = new List<INotificationClient>();

		public static void Register(INotificationClient client)
		{
			if (!m_Clients.Contains(client))
				m_Clients.Add(client);
		}

		public static void Unregister(INotificationClient client)
		{
			m_Clients.Remove(client);
		}

		public static void SendNotification(INotificationMessage message)
		{
			// A client may register or leave while it handles a message.
			foreach (INotificationClient client in m_Clients.ToArray())
				client.HandleNotification(message);
		}

		/// <summary>Sends the message and returns the data the first answering client put into it.</summary>
		public static object GetData(INotificationMessage message)
		{
			foreach (INotificationClient client in m_Clients.ToArray())
			{
				client.HandleNotification(message);
				if (message.RetData != null)
					break;
			}
			return message.RetData;
		}
	}
}
