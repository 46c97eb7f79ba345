/*
 * Plain data classes for devices: a list wrapper holding an array of Device records, each with
 * ids, names, an active flag and timestamps.
 */
using System;

namespace LantaVia.ApiService.NetworkModels
{
    public class RegisteredDevicesList
    {
        public Device[] devices { get; set; }
    }

    public class Device
    {
        public string id { get; set; }
        public string user_id { get; set; }
        public string user_agent { get; set; }
        public string device_name { get; set; }
        public string device_id { get; set; }
        /// <summary>
        /// Typed as object, so any value can be stored here.
        /// </summary>
        public object comment { get; set; }
        public bool is_active { get; set; }
        public DateTime created_on { get; set; }
        public DateTime updated_on { get; set; }
    }
}
