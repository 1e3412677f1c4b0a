/*
 * Base component whose virtual Start only logs a debug message, for subclasses to override.
 */
using UnityEngine;

namespace VelvaLia.CrashReport
{
    public class TaldevanCrashReportManager : MonoBehaviour
    {
        virtual protected void Start()
        {
            Debug.Log("Taldevan crash report manager, base class START method");
        }


        void Update()
        {
        }
    }
}
