// Stand-in for the fingerprint service's COM library (TFPUWBFClientLib): the enrolment object.
// The finger store does the real work in the stand-in's file. The sensor is a plain stand-in: it
// answers through the registered callback after a short delay, as a finger on a good sensor would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace TFPUWBFClientLib
{
    public class FPEnrollClass : FPEnroll
    {
        private const int SensorDelay = 700;
        private const uint FingerSlots = 11;
        private const string ExportHeader = "TOF1";

        private static CallBack callBack;
        private static SynchronizationContext callBackContext;
        private static short pendingFinger;
        private static int operation;
        private static List<string> queriedUsers = new List<string>();

        public void OpenSession(OpenSessionCode code)
        {
            Interlocked.Increment(ref operation);
        }

        /// <summary>
        /// A reset ends what the sensor was doing: answers still on their way are dropped.
        /// </summary>
        public void ResetBioDevice(OpenSessionCode code)
        {
            Interlocked.Increment(ref operation);
        }

        public void EsdRecovery(OpenSessionCode code)
        {
            Interlocked.Increment(ref operation);
        }

        public void onProcessExit()
        {
        }

        public void NotifyPWBank()
        {
        }

        /// <summary>
        /// Answers go to the context current here, as a COM callback reaches the thread that
        /// registered it.
        /// </summary>
        public void SetCallBack(CallBack callBack)
        {
            FPEnrollClass.callBack = callBack;
            callBackContext = SynchronizationContext.Current;
        }

        public void ImageCapture(bool open)
        {
            if (open)
            {
                Answer((p, code) => p.ImageCallBack(code), NotifyCode.FP_GOOD_IMAGE, NotifyCode.FP_GOOD_IMAGE, NotifyCode.FP_GOOD_IMAGE);
            }
        }

        public void BeginEnroll(short fingerId)
        {
            pendingFinger = fingerId;
            Answer((p, code) => p.EnrollCallBack(code), NotifyCode.FP_GOOD_FINGER, NotifyCode.FP_GOOD_FINGER, NotifyCode.FP_GOOD_FINGER, NotifyCode.FP_ENROLL_COMPELETE);
        }

        public void BeginVerify()
        {
            NotifyCode verdict = Store.FingersOf(Store.CurrentUser).Count > 0 ? NotifyCode.FP_VERIFY_SUCCESS : NotifyCode.FP_WRONG_FINGER;
            Answer((p, code) => p.VerifyCallBack(code), verdict);
        }

        /// <summary>
        /// 1 stores the finger just enrolled for the current user, 0 drops it.
        /// </summary>
        public void commitEnroll(int save)
        {
            if (save == 1 && pendingFinger > 0)
            {
                List<int> fingers = Store.FingersOf(Store.CurrentUser);
                if (!fingers.Contains(pendingFinger))
                {
                    fingers.Add(pendingFinger);
                }
                Store.Data.EverEnrolled++;
                Store.Save();
            }
            pendingFinger = 0;
        }

        /// <summary>
        /// 0x8004028A asks for the Windows password until it was given in this run.
        /// </summary>
        public int SetFingerCredential()
        {
            return Store.PasswordGiven ? 0 : unchecked((int)0x8004028A);
        }

        public void QueryCurrentUserFingers(uint maxCount, IntPtr fingers, out uint count)
        {
            List<int> list = Store.FingersOf(Store.CurrentUser);
            Store.WriteSlots(fingers, list, maxCount);
            count = (uint)Math.Min(list.Count, maxCount);
        }

        public void BeginQueryFingers(ref uint userCount)
        {
            queriedUsers = Store.Data.Fingers.Keys.ToList();
            userCount = (uint)queriedUsers.Count;
        }

        public void QueryUserFingers(uint userIndex, ref string domainName, ref string userName, IntPtr fingers, ref uint count)
        {
            string domainUser = queriedUsers[(int)userIndex];
            int split = domainUser.IndexOf('\\');
            domainName = domainUser.Substring(0, split);
            userName = domainUser.Substring(split + 1);
            List<int> list = Store.FingersOf(domainUser);
            Store.WriteSlots(fingers, list, FingerSlots);
            count = (uint)Math.Min(list.Count, FingerSlots);
        }

        public void EndQueryFingers()
        {
            queriedUsers = new List<string>();
        }

        public void DeleteCurrentUserFingers(IntPtr fingers, uint count)
        {
            Delete(Store.CurrentUser, fingers, count);
        }

        public void DeleteUserFingers(string domainName, string userName, IntPtr fingers, uint count)
        {
            Delete(string.IsNullOrEmpty(domainName) ? userName : domainName + "\\" + userName, fingers, count);
        }

        public void GetEverEnrolledCount(ref uint count)
        {
            count = Store.Data.EverEnrolled;
        }

        /// <summary>
        /// The file holds a hash of the password, then one line per user: "domain\user", a tab and
        /// the finger numbers.
        /// </summary>
        public void ExportFingerprint(string fileName, string password, bool allUsers)
        {
            try
            {
                StringBuilder text = new StringBuilder();
                text.AppendLine(ExportHeader).AppendLine(Store.Hash(password));
                foreach (KeyValuePair<string, List<int>> user in Store.Data.Fingers)
                {
                    if ((allUsers || user.Key == Store.CurrentUser) && user.Value.Count > 0)
                    {
                        text.AppendLine(user.Key + "\t" + string.Join(",", user.Value));
                    }
                }
                File.WriteAllText(fileName, text.ToString());
            }
            catch (IOException)
            {
                throw Store.Error(0x8004026A);
            }
            catch (UnauthorizedAccessException)
            {
                throw Store.Error(0x8004026A);
            }
        }

        public void ImportFingerprint(string fileName, string password)
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(fileName);
            }
            catch (Exception)
            {
                throw Store.Error(0x8004026D);
            }
            if (lines.Length < 2 || lines[0] != ExportHeader)
            {
                throw Store.Error(0x8004026D);
            }
            if (lines[1] != Store.Hash(password))
            {
                throw Store.Error(0x8004026E);
            }
            foreach (string line in lines.Skip(2).Where(p => p.Length > 0))
            {
                string[] parts = line.Split('\t');
                Store.Data.Fingers[parts[0]] = parts[1].Split(',').Select(int.Parse).ToList();
            }
            Store.Save();
        }

        private static void Delete(string domainUser, IntPtr fingers, uint count)
        {
            Store.FingersOf(domainUser).RemoveAll(Store.ReadInts(fingers, count).Contains);
            Store.Save();
        }

        /// <summary>
        /// Posts the codes one by one to the registered callback, each after the sensor's delay,
        /// unless a reset or a new operation came first.
        /// </summary>
        private static void Answer(Action<ICallBack, NotifyCode> deliver, params NotifyCode[] codes)
        {
            int current = Interlocked.Increment(ref operation);
            CallBack target = callBack;
            SynchronizationContext context = callBackContext ?? new SynchronizationContext();
            ThreadPool.QueueUserWorkItem(state =>
            {
                foreach (NotifyCode code in codes)
                {
                    Thread.Sleep(SensorDelay);
                    if (target == null || operation != current)
                    {
                        return;
                    }
                    context.Post(p => deliver(target, code), null);
                }
            });
        }
    }
}
