namespace AccelViewer
{
    // GetRetCmd の結果
    public enum RET_CMD { RET_OK = 0, RET_NG = 1, RET_TOUT = 2 }

    // m_iCmdMode の使用コマンド
    public enum CMD_MODE { AGEB_MODE = 1, AGB_MODE = 2, SENB_MODE = 3, GYB_MODE = 4, AGMCTB_MODE = 5, MCB_MODE = 6 }
}
