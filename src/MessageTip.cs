/*
 * Queues incoming invitations and shows each one as a confirm dialog. InsertData appends the tip
 * to mListData and opens its dialog at once. The dialog's accept or cancel calls the matching
 * Request method, which first removes that type and id from the queue and refreshes the corner
 * badge through Lua. It then forwards the answer to Lua or, for a refused Moku invitation, to the
 * server. onTouch reopens the oldest queued tip, and all callers share the single lazily created
 * Instance.
 */
using LuaInterface;
using Pomelo.DotNetClient;
using System;
using System.Collections.Generic;
using pomelo.area;

public class MessageTip
{
    /// <summary>
    /// Message_Max has no case in showPopupBox, so a tip of that type is queued but no dialog
    /// opens.
    /// </summary>
    public enum TipType
    {
        Message_Friends = 0,
        Message_Team,
        Message_Family,
        Message_Guild,
        Message_Moku,

        Message_Max,
    }

    public struct PushData
    {
        public TipType type;
        public string tip;
        public int id;
    }
    /// <summary>
    /// Pending tips in arrival order; onTouch takes from the front, and RemoveAnswered removes
    /// entries by type and id.
    /// </summary>
    public List<PushData> mListData = new List<PushData>();
    static MessageTip mInstance = null;
    static Action<PomeloException, inviteMokuAgreeResponse> xh;

    public static MessageTip Instance
    {
        get
        {
            if (mInstance == null)
                mInstance = new MessageTip();
            return mInstance;
        }
    }
    ~MessageTip()
    {
    }

    public MessageTip()
    {
        Init();
    }

    private void Init()
    {
    }
    public void Dispose()
    {
    }

    // 显示弹窗
    public void showPopupBox(TipType type, string tip, int id)
    {
        // Each case captures id in both closures, so the dialog's confirm passes true and its
        // cancel passes false for that same invitation.
        switch (type)
        {
            case MessageTip.TipType.Message_Friends:
                {
                    PopupBox.Instance.ShowConfirmAlert(tip,
                        delegate ()
                        {
                            RequestFriends(true, id);
                        },
                        delegate ()
                        {
                            RequestFriends(false, id);
                        },
                        UnityEngine.TextAnchor.MiddleCenter);
                }
                break;
            case MessageTip.TipType.Message_Team:
                {
                    PopupBox.Instance.ShowConfirmAlert(tip, 
                        delegate () 
                        {
                            RequestTeam(true, id);
                        }, 
                        delegate ()
                        {
                            RequestTeam(false, id);
                        }, 
                        UnityEngine.TextAnchor.MiddleCenter);
                }
                break;
            case MessageTip.TipType.Message_Moku:
                {
                    PopupBox.Instance.ShowConfirmAlert(tip,
                        delegate ()
                        {
                            RequestMoku(true, id);
                        },
                        delegate ()
                        {
                            RequestMoku(false, id);
                        },
                        UnityEngine.TextAnchor.MiddleCenter);
                }
                break;
            case MessageTip.TipType.Message_Family:
                {
                    PopupBox.Instance.ShowConfirmAlert(tip, 
                        delegate () 
                        {
                            RequestFamily(true, id);
                        },
                        delegate ()
                        {
                            RequestFamily(false, id);
                        },
                        UnityEngine.TextAnchor.MiddleCenter);
                }
                break;
            case MessageTip.TipType.Message_Guild:
                {
                    PopupBox.Instance.ShowConfirmAlert(tip,
                        delegate ()
                        {
                            RequestGuild(true, id);
                        },
                        delegate ()
                        {
                            RequestGuild(false, id);
                        },
                        UnityEngine.TextAnchor.MiddleCenter);
                }
                break;
        };
    }

    // 插入数据
    public void InsertData(TipType type, string tip, int id)
    {
        PushData pushdata;
        pushdata.tip = tip;
        pushdata.id = id;
        pushdata.type = type;
        // The tip is queued before the dialog opens, so answering it lets RemoveAnswered drop the
        // entry; an unanswered tip stays for the corner button.
        mListData.Add(pushdata);
        showPopupBox(pushdata.type, pushdata.tip, pushdata.id);
    }
    // 更新右下角角标
    public void updateSubscript()
    {
        int count = mListData.Count;
        // Lua receives the badge state and the count, e.g. two queued tips give (true, 2) and an
        // empty queue gives (false, 0).
        bool enableSubscript = count > 0 ? true : false;
        luaFunction.Instance.doLuaFunction("showMessageTipButton", enableSubscript, count);
    }

    // An answered tip leaves the queue, so the corner button does not show it again.
    private void RemoveAnswered(TipType type, int id)
    {
        // Every entry matching both type and id is removed, so one answer clears a repeated
        // invitation; the badge is refreshed even when nothing matched.
        mListData.RemoveAll(d => d.type == type && d.id == id);
        updateSubscript();
    }

    // 好友请求
    public void RequestFriends(bool okOrCancel, int id)
    {
        RemoveAnswered(TipType.Message_Friends, id);
        // Accept passes 5 and refuse passes 6 as the second Lua argument.
        if( okOrCancel )
        {
            luaFunction.Instance.doLuaFunction("FriendsInvite", id, 5);
        }
        else
        {
            luaFunction.Instance.doLuaFunction("FriendsInvite", id, 6);
        }
    }
    // 关卡请求
    public void RequestTeam(bool okOrCancel, int id)
    {
        RemoveAnswered(TipType.Message_Team, id);
        // Refusing a team invitation only removes it from the queue; nothing is sent.
        if (okOrCancel)
        {
            luaFunction.Instance.doLuaFunction("AgreeGateInvite", id);
        }
        else
        {
        }
    }
    // 序章请求
    public void RequestMoku(bool okOrCancel, int id)
    {
        RemoveAnswered(TipType.Message_Moku, id);
        if(okOrCancel)
        {
            luaFunction.Instance.doLuaFunction("AgreeMokuInvite", id);
        }
        else
        {
            // A refused Moku invitation goes straight to the server with 1 and the id; a failure
            // is only logged, and the response is otherwise ignored.
            TianyuNetManage.Instance.NetClient.GameSocket.mokuDungeonHandler.onInviteAgreeRequest(1, id, delegate (PomeloException ex, inviteMokuAgreeResponse re) {
                if (ex != null)
                {
                    Debuger.Debugger.LogError(ex.Message + "\n" + ex.StackTrace);
                }
            });
        }
    }
    // 家族请求
    public void RequestFamily(bool okOrCancel, int id)
    {
        RemoveAnswered(TipType.Message_Family, id);
        // Family uses 0 for accept and 1 for refuse.
        luaFunction.Instance.doLuaFunction("FamilyInvite", id, okOrCancel ? 0 : 1);
    }
    // 军团请求
    public void RequestGuild(bool okOrCancel, int id)
    {
        RemoveAnswered(TipType.Message_Guild, id);
        // Refusing a guild invitation only removes it from the queue.
        if( okOrCancel )
        {
            luaFunction.Instance.doLuaFunction("GuildInvite", id);
        }
    }

    // 点击右下角
    public void onTouch()
    {
        // 弹窗序列中的第一个！
        if( mListData.Count > 0 )
        {
            // The head is shown before it is removed; when that dialog is answered, RemoveAnswered
            // runs again and also drops any later entries with the same type and id. An empty
            // queue does nothing.
            PushData head = mListData[0];
            showPopupBox(head.type, head.tip, head.id);
            mListData.RemoveAt(0);
            updateSubscript();
        }
    }
}
