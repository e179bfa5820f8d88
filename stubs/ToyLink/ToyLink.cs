// Stands in for the wireless link to the remote-control toy blade. There is no toy: Connect links
// at once when a test has the toy in range (the default), and a test can drop the link or press the
// toy's avatar-attack button; the link reports both through its events.
using System;

namespace Devices
{
    public static class ToyLink
    {
        static bool s_Connected;

        /// <summary>Test setting: whether a toy answers Connect.</summary>
        public static bool ToyInRange = true;

        /// <summary>Raised when the link drops without Disconnect being called.</summary>
        public static event Action Lost;

        /// <summary>Raised when the toy's avatar-attack button is pressed.</summary>
        public static event Action AvatarAttack;

        public static bool Connected
        {
            get { return s_Connected; }
        }

        public static void Connect()
        {
            s_Connected = ToyInRange;
        }

        public static void Disconnect()
        {
            s_Connected = false;
        }

        /// <summary>Test hook: the toy goes out of range.</summary>
        public static void Drop()
        {
            if (s_Connected)
            {
                s_Connected = false;
                if (Lost != null) Lost();
            }
        }

        /// <summary>Test hook: the toy's avatar-attack button, heard only while linked.</summary>
        public static void PressAvatarAttack()
        {
            if (s_Connected && AvatarAttack != null) AvatarAttack();
        }
    }
}
