/*
 * Implements a redeem-code dialog. A non-empty code of at most 30 characters is sent to the host
 * while a waiting dialog shows, and the reply string is parsed into a grant or an error message.
 * Granted coins only build up in the static sAddCoin. A screen later calls CheckRedeem, which
 * shows the pending amount, clears it on click and hands it to that screen's callback to add.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using SimpleJSON;

public class SupportMain : Dialog
{
    #region Response codes

    private const string RESULT_INVALID = "INVALID_CODE";
    private const string RESULT_EXPIRED = "EXPIRED";
    private const string RESULT_NO_REMAIN = "NO_REMAIN";
    private const string RESULT_REACH_LIMIT = "LIMIT_REACH";

    private const string MSG_WRONG_CODE = "Code is wrong, please try again.";
    private const string MSG_CODE_EXPIRED = "Code is expired.";
    private const string MSG_CODE_USED = "Code has been used.";
    private const string MSG_NO_CONNECTION = "Connection fail, please try again later.";

    #endregion Response codes

    /// <summary>
    /// Separates the reward type from its amount in the host's reply, as in "coin/100".
    /// </summary>
    private static readonly char[] REDEEM_INFO_SEPERATOR = new[] { '/' };

    public InputField m_InputCode;
    public Text m_MsgText;

    /// <summary>
    /// Pending coins from redeemed codes, kept static so they survive this dialog's dismissal until
    /// CheckRedeem pays them out.
    /// </summary>
    public static int sAddCoin { get; set; }

    public const string REDEEM_TYPE_COIN = "coin";

    private Dialog mRequestDialog;
    /// <summary>
    /// Kept for the analytics upload after a successful grant.
    /// </summary>
    private string mCode;

    void Start()
    {
        m_MsgText.text = string.Empty;
    }

    public override void OnClick(GameObject go)
    {
        if (!CanClick())
        {
            return;
        }

        switch (go.name)
        {
            case "ok":
                Support();
                break;
            case "close":
                Dissmiss();
                break;
        }
    }

    private void Support()
    {
        mCode = m_InputCode.text;
        // Codes that are empty or longer than 30 characters are rejected locally, and no request
        // is sent.
        if (string.IsNullOrEmpty(mCode) || mCode.Length > 30)
        {
            m_MsgText.text = MSG_WRONG_CODE;
            return;
        }
        
        mRequestDialog = GeneralDialog.ShowGeneralDialog("RequestDialog", m_GameMain);
        AppUtils.SendHostMessage(MsgCode.MSG_CHECK_REDEEM_CODE, 0, 0, mCode);
    }

    private void OnRedeemCodeChecked(String msgString)
    {
        Message msg = Message.Obtain(msgString);
        // Replies of any other message kind are ignored.
        if (msg.what != MsgCode.MSG_RESULT_CHECK_REDEEM_CODE)
        {
            return;
        }

        var success = (msg.arg1 != 0);
        if (success)
        {
            // An extra of "coin/100" gives type "coin" and value 100. A missing or non-numeric
            // amount leaves the value at 0, and an empty extra grants nothing but still clears the
            // message.
            var infos = msg.extra.Split(REDEEM_INFO_SEPERATOR, StringSplitOptions.RemoveEmptyEntries);
            if (infos.Length > 0)
            {
                string type = infos[0];
                var value = 0;
                if (infos.Length > 1)
                {
                    int.TryParse(infos[1], out value);
                }
                GrantRedeem(type, value);
            }
            m_MsgText.text = string.Empty;
        }
        else
        {
            // Unrecognised results fall back to the connection-failure text.
            m_MsgText.text = GetErrorMessage(msg.extra);

            // in case previous request dialog didn't dissmiss
            if (mRequestDialog != null)
            {
                Debug.Log("mRequestDialog.Dissmiss();");
                mRequestDialog.Dissmiss();
                mRequestDialog = null;
            }
        }
    }

    private string GetErrorMessage(string result)
    {
        switch (result)
        {
            case RESULT_INVALID:
                return MSG_WRONG_CODE;
            case RESULT_EXPIRED:
                return MSG_CODE_EXPIRED;
            case RESULT_NO_REMAIN:
            case RESULT_REACH_LIMIT:
                return MSG_CODE_USED;
            default:
                return MSG_NO_CONNECTION;
        }
    }

    private void GrantRedeem(string type, int value)
    {
        Debug.Log("GrantRedeem: type=" + type + " value=" + value);
        switch (type)
        {
            case REDEEM_TYPE_COIN:
                // Only the coin type changes sAddCoin; other types are logged and uploaded but add
                // nothing.
                sAddCoin += value;
                break;
        }

        AppUtils.Upload101("word_compensation", string.Empty, string.Empty, mCode, true);
        // On success, dialogs are closed through GameMain rather than through mRequestDialog.
        m_GameMain.DissmissDialogs();
    }

    public static void CheckRedeem(GameMain gameMain, OnRedeem onRedeem)
    {
        if (sAddCoin > 0)
        {
            // The amount is captured before the dialog opens, and sAddCoin is reset only on click,
            // so the callback gets the amount that was shown.
            int coin = sAddCoin;
            var d = GeneralDialog.ShowGeneralDialog("RedeemCoinDialog", gameMain, delegate(Dialog clickedDialog, GameObject go)
            {
				sAddCoin = 0;
                clickedDialog.Dissmiss();
                onRedeem(REDEEM_TYPE_COIN, coin);
            });
            // Replaces the $(COIN) placeholder in the dialog's text with the amount.
            d.SetContentText(d.m_Content.Replace("$(COIN)", "" + coin));
        }
    }
}
