/*
 * Keeps received push notifications in one JSON file at PushNotificationKeys.FilePath(), holding a
 * list of entries plus a list-wide Read flag and an UpdatedAt time. Every operation reads the
 * whole file, deserialises it into a PushNotificationList, changes it in memory and serialises the
 * whole list back, so nothing is cached between calls. Most methods report failures through
 * App.TrackError instead of throwing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace meltetix
{
    public class PushNotificationManager : INotifyPropertyChanged
    {
        /// <summary>
        /// Single shared instance created when the type is initialised; apart from the event it
        /// holds no state, so every call works directly against the file.
        /// </summary>
        public static PushNotificationManager Instance { get; } = new PushNotificationManager();

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// When the file is missing or cannot be read or parsed, this returns a new list marked
        /// Read = true, so callers see nothing unread.
        /// </summary>
        public PushNotificationList ReadList()
        {
            try
            {
                String path = PushNotificationKeys.FilePath();
                if (!File.Exists(path))
                {
                    return new PushNotificationList { Read = true };
                }
                String json = File.ReadAllText(path);
                return JsonConvert.DeserializeObject<PushNotificationList>(json);
            }
            catch (Exception ex)
            {
                App.TrackError(ex, "ReadList", null, null);
                return new PushNotificationList { Read = true };
            }
        }

        /// <summary>
        /// Matches Guid exactly. It returns null when no entry matches or the list has no entries,
        /// but an empty container when the file is missing or an error occurs, so callers get two
        /// different "not found" results.
        /// </summary>
        public PushNotificationContainer ReadSingleNotification(string guid)
        {
            try
            {
                String path = PushNotificationKeys.FilePath();
                if (!File.Exists(path))
                {
                    return new PushNotificationContainer();
                }
                String json = File.ReadAllText(path);
                PushNotificationList list = JsonConvert.DeserializeObject<PushNotificationList>(json);
                return list.NotificationList?.Find(i => i.Guid == guid);
            }
            catch (Exception ex)
            {
                App.TrackError(ex, "ReadSingleNotification", null, null);
                return new PushNotificationContainer();
            }
        }
        public void RemoveSingleNotification(string guid)
        {
            try
            {
                String path = PushNotificationKeys.FilePath();
                if (!File.Exists(path))
                {
                    return;
                }

                // The file is written back even when no entry matched the guid.
                String json = File.ReadAllText(path);
                PushNotificationList list = JsonConvert.DeserializeObject<PushNotificationList>(json);
                var item = list.NotificationList?.Find(i => i.Guid == guid);
                if (item != null)
                {
                    list.NotificationList?.Remove(item);
                }
                string jsonString = JsonConvert.SerializeObject(list);
                File.WriteAllText(path, jsonString);
            }
            catch (Exception ex)
            {
                App.TrackError(ex, "RemoveSingleNotification", null, null);
            }
        }

        /// <summary>
        /// Leaves an empty file in place rather than deleting it, and exceptions are not caught
        /// here; writers such as WriteNotificationToFile guard against ReadList returning null
        /// afterwards.
        /// </summary>
        public void RemoveAllNotifications()
        {
            String path = PushNotificationKeys.FilePath();
            File.WriteAllText(path, "");
        }

        public void WriteNotificationToFile(PushNotificationContainer model)
        {
            try
            {
                // ReadList returns whatever deserialisation produced, which can be null, so a
                // fresh list and entry collection are created before adding.
                PushNotificationList list = ReadList();
                if (list == null)
                {
                    list = new PushNotificationList();
                }
                if (list.NotificationList == null)
                {
                    list.NotificationList = new List<PushNotificationContainer>();
                }
                // Adding any entry marks the whole list unread and stamps UpdatedAt with local
                // time.
                list.Read = false;
                list.UpdatedAt = DateTime.Now;
                list.NotificationList.Add(model);
                String path = PushNotificationKeys.FilePath();
                string jsonString = JsonConvert.SerializeObject(list);
                File.WriteAllText(path, jsonString);
            }
            catch (Exception ex)
            {
                App.TrackError(ex, "WriteNotificationToFile", null, null);
            }
        }

        /// <summary>
        /// Changes only the list-wide Read flag and rewrites the file; read, serialisation and
        /// write errors reach the caller.
        /// </summary>
        public void UpdateReadStatus(bool read)
        {
            PushNotificationList list = ReadList();
            if(list == null)
            {
                return;
            }
            list.Read = read;
            String path = PushNotificationKeys.FilePath();
            string jsonString = JsonConvert.SerializeObject(list);
            File.WriteAllText(path, jsonString);
        }

        public string GenerateGuid()
        {
            return Guid.NewGuid().ToString();
        }

        public void CleanOldNotifications()
        {
            try
            {
                PushNotificationList list = ReadList();
                List<PushNotificationContainer> cleanList = new List<PushNotificationContainer>();
                // A null list or NotificationList throws here, and TrackError reports it.
                foreach(PushNotificationContainer container in list.NotificationList)
                {
                    // Days is the whole-day part of the age, so an entry 7 days 23 hours old (Days
                    // = 7) is kept and one 8 days old is dropped.
                    if(DateTime.UtcNow.Subtract(container.Datetime).Days <= 7)
                    {
                        cleanList.Add(container);
                    }
                }
                // The file is rewritten only when at least one entry is dropped.
                if(cleanList.Count < list.NotificationList.Count)
                {
                    list.NotificationList = cleanList;
                    String path = PushNotificationKeys.FilePath();
                    string jsonString = JsonConvert.SerializeObject(list);
                    File.WriteAllText(path, jsonString);
                }
            }
            catch (Exception ex)
            {
                App.TrackError(ex, "CleanOldNotifications", null, null);
            }
        }
    }
}
