namespace CM2Util
{
    // Answers false to ask for a stop; progress -1 means unknown
    public delegate bool UpdateProgressCallBack(int progress, string message);
}
