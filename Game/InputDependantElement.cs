/*
 * Shows its GameObject only while the current input type equals the configured one; Init applies
 * this once and Refresh reapplies it on each input change.
 */
using UnityEngine;

public class InputDependantElement : MonoBehaviour
{
    [SerializeField]
    private InputStateMachine.EInputType _inputType = InputStateMachine.EInputType.TOUCH;

    private bool _registeredOnInputChangeEvent = false;
    
    /// <summary>
    /// Subscribing in Awake rather than OnEnable keeps hidden objects listening, so they can turn
    /// themselves back on.
    /// </summary>
    private void Awake()
    {
        if (!_registeredOnInputChangeEvent)
        {
            InputStateMachine.inputHasChanged += Refresh;
            _registeredOnInputChangeEvent = true;
        }
    }
    
    private void OnDestroy()
    {
        if (_registeredOnInputChangeEvent)
        {
            InputStateMachine.inputHasChanged -= Refresh;
            _registeredOnInputChangeEvent = false;
        }
    }

    public void Init ()
    {
        this.gameObject.SetActive(InputStateMachine.CurrentInputType == _inputType);
    }

    /// <summary>
    /// Both arguments are ignored; the current type is read instead.
    /// </summary>
    public void Refresh(InputStateMachine.EInputType oldInputType, InputStateMachine.EInputType newInputType)
    {
        this.gameObject.SetActive(InputStateMachine.CurrentInputType == _inputType);
    }

}
