/*
 * Runs a two-step password reset panel. Init clears the fields and label colours, opens the first
 * step and stores the cancel callback. RequestCode joins the three e-mail fields, validates the
 * address and asks the server for a reset token, opening Step2Tweener on success. ResetPassword
 * checks the code and both password fields, then sends the e-mail, token and new password; success
 * reopens the login panel, while a refusal or failure returns to the code step. Cancel closes both
 * steps and runs the cancel callback. With a controller, each transition moves the selection to
 * the field, notice button or stored lastSelected that the user should act on next.
 */
using System;
using garvoVo.BaseLogic.garvoVoApiCommands.Replys;
using garvoVo.Logic.Base.garvoVoApiCommands;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ResetPasswordManager : zfMonoBehaviourSingleton<ResetPasswordManager>
{
    [SerializeField]
    private Text EmailLabel;

    [SerializeField]
    private Text CodeLabel;

    [SerializeField]
    private Text PasswordLabel;

    [SerializeField]
    private Text RepeatLabel;

    [SerializeField]
    private InputField EmailTextField1;

    [SerializeField]
    private InputField EmailTextField2;

    [SerializeField]
    private InputField EmailTextField3;

    [SerializeField]
    private InputField CodeTextField;

    [SerializeField]
    private InputField PasswordTextField;

    [SerializeField]
    private InputField RepeatTextField;

    /// <summary>
    /// Panel for the second step, with the code and new password; this component's own tweener
    /// shows the first step.
    /// </summary>
    [SerializeField]
    private zfUGUITweener Step2Tweener;

    /// <summary>
    /// Set by Init, then called by Cancel and by the code-request refusal and failure paths, so
    /// Init must run before those.
    /// </summary>
    private Action CancelAction;

    /// <summary>
    /// Selection captured by Init when a controller is used, restored when the reset is abandoned
    /// or completes.
    /// </summary>
    public GameObject lastSelected;

    public void Start()
    {
    }

    /// <summary>
    /// Takes a string argument, as an input field's submit callback does, and ignores it because
    /// the fields are read again.
    /// </summary>
    private void ResetPasswordSubmit(string arg0)
    {
        ResetPassword();
    }

    private void RequestCodeSubmit(string arg0)
    {
        RequestCode();
    }

    public void Init(Action cancelAction)
    {
        // Labels go back to white here because failed validation turns them red and nothing else
        // restores them.
        EmailLabel.color = (CodeLabel.color = (PasswordLabel.color = (RepeatLabel.color = Color.white)));
        EmailTextField1.text = (EmailTextField2.text = (EmailTextField3.text = string.Empty));
        CodeTextField.text = string.Empty;
        PasswordTextField.text = string.Empty;
        RepeatTextField.text = string.Empty;
        GetComponent<zfUGUITweener>().StartTransition("Enter");
        CancelAction = cancelAction;
        if (InputTypeHelper.Controller)
        {
            lastSelected = InputTypeHelper.Instance.GetCurrentSelectedGameObject();
            InputTypeHelper.Instance.SetNextSelectedGameObject(EmailTextField1.transform.parent.gameObject);
        }
    }

    public void RequestCode()
    {
        // The address is rebuilt from the fields rather than stored, so ResetPassword sends the
        // same address only if the fields are left unchanged.
        string email = EmailTextField1.text + "@" + EmailTextField2.text + "." + EmailTextField3.text;
        if (!LoginPanel.IsEmail(email))
        {
            // Only the label turns red; the panel stays open so the user can correct the address.
            EmailLabel.color = Color.red;
            return;
        }

        // The first step exits before the request, and the reply then decides whether the code
        // step opens or the reset is abandoned.
        GetComponent<zfUGUITweener>().StartTransition("Exit");
        zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(ScriptLocalization.Get("Sending reset code..."));
        if (InputTypeHelper.Controller)
        {
            InputTypeHelper.Instance.SetNextSelectedGameObject(LoadingBlockerManager.Instance.ActionButton.gameObject);
        }

        CreatePasswordResetTokenApiCommand cmd = new CreatePasswordResetTokenApiCommand
        {
            Email = email
        };
        // Done receives answered replies, where Reply.Done still separates acceptance from
        // refusal; Fail receives a wrapper whose ClientError text is shown.
        WebServiceHelper.Instance.ApiCall<ResetPasswordApiReply, CreatePasswordResetTokenApiCommand>(cmd, false, "POST", false, default(TimeSpan)).Done(delegate (ApiReplyWrapper<ResetPasswordApiReply> reply)
        {
            // Success closes the loading blocker and opens the code step.
            if (reply.Reply.Done)
            {
                zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                Step2Tweener.StartTransition("Enter");
                if (InputTypeHelper.Controller)
                {
                    InputTypeHelper.Instance.SetNextSelectedGameObject(CodeTextField.gameObject);
                }
            }
            else
            {
                LoadingBlockerManager.Instance.ShowBlock(reply.Reply.ResetPasswordError, ScriptLocalization.Get("Ok"), delegate
                {
                    // A server-side refusal closes the notice and abandons the reset entirely
                    // rather than returning to the e-mail step.
                    zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                    CancelAction();
                    if (InputTypeHelper.Controller)
                    {
                        InputTypeHelper.Instance.SetNextSelectedGameObject(lastSelected);
                    }
                });
                // Focus goes to the notice's button so a controller can dismiss it, and the
                // dismiss callback then restores lastSelected.
                if (InputTypeHelper.Controller)
                {
                    InputTypeHelper.Instance.SetNextSelectedGameObject(LoadingBlockerManager.Instance.ActionButton.gameObject);
                }
            }
        }).Fail(delegate (ApiReplyWrapper<ResetPasswordApiReply> err)
        {
            SoundManager.Instance.Play("Error");
            // A transport failure closes the notice and abandons the reset, as a refusal does.
            zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(err.ClientError, ScriptLocalization.Get("Ok"), delegate
            {
                zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                CancelAction();
                if (InputTypeHelper.Controller)
                {
                    InputTypeHelper.Instance.SetNextSelectedGameObject(lastSelected);
                }
            });
            if (InputTypeHelper.Controller)
            {
                InputTypeHelper.Instance.SetNextSelectedGameObject(LoadingBlockerManager.Instance.ActionButton.gameObject);
            }
        });
    }

    public void ResetPassword()
    {
        string email = EmailTextField1.text + "@" + EmailTextField2.text + "." + EmailTextField3.text;
        string token = CodeTextField.text;
        string newPassword = PasswordTextField.text;
        string repeatPassword = RepeatTextField.text;
        // All three checks run even after one fails, so every faulty label turns red at once; for
        // example, an empty code with a non-empty password and a mismatched repeat marks the code
        // and repeat labels but not the password label.
        bool valid = true;
        if (token == string.Empty)
        {
            CodeLabel.color = Color.red;
            valid = false;
        }
        if (newPassword == string.Empty)
        {
            PasswordLabel.color = Color.red;
            valid = false;
        }
        // An empty password also marks the repeat label, even when the repeat field is empty too
        // and so matches.
        if (newPassword == string.Empty || repeatPassword != newPassword)
        {
            RepeatLabel.color = Color.red;
            valid = false;
        }
        if (valid)
        {
            // Step two exits and the blocker shows before the request, so a refusal or failure
            // must reopen Step2Tweener itself.
            Step2Tweener.StartTransition("Exit");
            zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(ScriptLocalization.Get("Resetting password..."));
            if (InputTypeHelper.Controller)
            {
                InputTypeHelper.Instance.SetNextSelectedGameObject(zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ActionButton.gameObject);
            }
            ResetPasswordApiCommand cmd = new ResetPasswordApiCommand
            {
                Email = email,
                NewPassword = newPassword,
                Token = token
            };
            WebServiceHelper.Instance.ApiCall<ResetPasswordApiReply, ResetPasswordApiCommand>(cmd, false, "POST", false, default(TimeSpan)).Done(delegate (ApiReplyWrapper<ResetPasswordApiReply> reply)
            {
                if (reply.Reply.Done)
                {
                    // On success the blocker closes and the login panel reopens; this panel is not
                    // told to exit since it already did.
                    zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                    zfMonoBehaviourSingleton<LoginPanel>.Instance.GetComponent<zfUGUITweener>().StartTransition("Enter");
                    if (InputTypeHelper.Controller)
                    {
                        InputTypeHelper.Instance.SetNextSelectedGameObject(lastSelected);
                    }
                }
                else
                {
                    // A refusal here plays the error sound, unlike the refusal branch in
                    // RequestCode.
                    SoundManager.Instance.Play("Error");
                    LoadingBlockerManager.Instance.ShowBlock(reply.Reply.ResetPasswordError, ScriptLocalization.Get("Ok"), delegate
                    {
                        // A refused code or password closes the notice and returns to the code
                        // step with the entered values kept.
                        zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                        Step2Tweener.StartTransition("Enter");
                        if (InputTypeHelper.Controller)
                        {
                            InputTypeHelper.Instance.SetNextSelectedGameObject(CodeTextField.gameObject);
                        }
                    });
                    if (InputTypeHelper.Controller)
                    {
                        InputTypeHelper.Instance.SetNextSelectedGameObject(LoadingBlockerManager.Instance.ActionButton.gameObject);
                    }
                }
            }).Fail(delegate (ApiReplyWrapper<ResetPasswordApiReply> err)
            {
                SoundManager.Instance.Play("Error");
                // A transport failure closes the notice and returns to the code step, as a refusal does.
                zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.ShowBlock(err.ClientError, ScriptLocalization.Get("Ok"), delegate
                {
                    zfMonoBehaviourSingleton<LoadingBlockerManager>.Instance.HideBlock();
                    Step2Tweener.StartTransition("Enter");
                    if (InputTypeHelper.Controller)
                    {
                        InputTypeHelper.Instance.SetNextSelectedGameObject(CodeTextField.gameObject);
                    }
                });
                if (InputTypeHelper.Controller)
                {
                    InputTypeHelper.Instance.SetNextSelectedGameObject(LoadingBlockerManager.Instance.ActionButton.gameObject);
                }
            });
        }
    }

    /// <summary>
    /// Closes both steps whether or not step two is open, then hands control back through
    /// CancelAction.
    /// </summary>
    public void Cancel()
    {
        GetComponent<zfUGUITweener>().StartTransition("Exit");
        Step2Tweener.StartTransition("Exit");
        CancelAction();
        if (InputTypeHelper.Controller)
        {
            InputTypeHelper.Instance.SetNextSelectedGameObject(lastSelected);
        }
    }
}
