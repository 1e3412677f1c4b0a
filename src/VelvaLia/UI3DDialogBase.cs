using UnityEngine;
using DG.Tweening;
using VelvaLia;

namespace VelvaLia
{
public class UI3DDialogBase : UIDialogBase
{
    private void Update()
    {
        // turn lookat to always face the camera
        this.transform.rotation = UnityEngine.Quaternion.LookRotation(this.transform.position - Camera.main.transform.position);
    }
}
}
