/*
 * Once the component has been enabled, it sends the configured message (by default "Refresh") to
 * the target on every later LateUpdate, because nothing clears the flag.
 */
using UnityEngine;

public class AfterDisableMessageSender : MonoBehaviour
{
    [SerializeField]
    private GameObject target;
    private bool isEnable = false;

    [SerializeField]
    string functionName = "Refresh";

    void OnEnable()
    {
        isEnable = true;
    }

    void LateUpdate()
    {
        if (isEnable)
        {
            target.SendMessage(functionName);
        }
    }
}
