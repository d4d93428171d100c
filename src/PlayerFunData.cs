using NetSocket.Request;

/// <summary>
/// The player's side activities (sweeps, quiz, adventure, weekly and investment info) and the world level.
/// </summary>
public class PlayerFunData
{
    /// <summary>The quiz state the server sent; null until it answered.</summary>
    public s2c_answer_game_res answerdata;

    public void OnAnswerGame(s2c_answer_game_res msg)
    {
        answerdata = msg;
    }

    public void OnWorldLvl(s2c_worldlvl_res msg)
    {
        PlayerManager.characterInfo.worldlvl = msg.worldlvl;
    }

    /// <summary>Sweeps a dungeon difficulty cnt times, paying with cost type costTp.</summary>
    public void SweepSingleLvl(uint ltpid, uint diff, uint cnt, uint costTp)
    {
        c2s_sweep_lvl req = new c2s_sweep_lvl();
        req.ltpid = ltpid;
        req.diff_lvl = diff;
        req.cnt = cnt;
        req.cost_tp = costTp;
        NetworkManager.ClientHandle.Send(req);
    }

    public void get_answer_game_init(uint tp)
    {
        c2s_answer_game req = new c2s_answer_game();
        req.tp = tp;
        NetworkManager.ClientHandle.Send(req);
    }

    /// <summary>Asks for the adventure (rich man) data.</summary>
    public void getRichman(int tp, int subtp, bool show)
    {
        c2s_richman req = new c2s_richman();
        req.tp = tp;
        req.subtp = subtp;
        NetworkManager.ClientHandle.Send(req);
    }

    /// <summary>The server's answer on the adventure: its red point follows whether it has something to do.</summary>
    public void OnRichman(s2c_richman_res msg)
    {
        GUIManager.pad_CopyMap.SetJHQYRedPoint(msg.todo);
    }

    public void GetWeekInfo()
    {
        NetworkManager.ClientHandle.Send(new c2s_get_week_info());
    }

    public void GetUplvlInvestInfo()
    {
        NetworkManager.ClientHandle.Send(new c2s_get_uplvl_invest());
    }

    public void UpdateWorldLvl()
    {
        NetworkManager.ClientHandle.Send(new c2s_get_worldlvl());
    }
}

namespace NetSocket.Request
{
    public class c2s_sweep_lvl : Iclient_requst
    {
        public uint ltpid;
        public uint diff_lvl;
        public uint cnt;
        public uint cost_tp;
    }

    public class c2s_answer_game : Iclient_requst
    {
        public uint tp;
    }

    /// <summary>The quiz: the question asked and the player's right answers.</summary>
    public class s2c_answer_game_res
    {
        public uint qid;
        public uint right_cnt;
    }

    public class c2s_richman : Iclient_requst
    {
        public int tp;
        public int subtp;
    }

    /// <summary>The adventure's state; todo: it has something to do.</summary>
    public class s2c_richman_res
    {
        public bool todo;
    }

    public class c2s_get_week_info : Iclient_requst
    {
    }

    public class c2s_get_uplvl_invest : Iclient_requst
    {
    }

    public class c2s_get_worldlvl : Iclient_requst
    {
    }

    public class s2c_worldlvl_res
    {
        public uint worldlvl;
    }
}
