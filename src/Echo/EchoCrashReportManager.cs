/*
 * Crash-report manager that logs a startup message in debug builds and then runs the inherited
 * Start. All crash-reporting behaviour comes from the base class.
 */
using UnityEngine;
using VelvaLia.CrashReport;

namespace Echo
{
    public class EchoCrashReportManager : TaldevanCrashReportManager
    {
        protected override void Start()
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("Echo Crash Report Manager, Start!");
            }
            base.Start();
        }

        //--------------------------------------------------------------------------
        void Update()
        {
        }
    }
}
