/// <summary>
/// A serializable stage: type, chip and angle values for 100 cells, a hash, and star times that
/// default to 30, 20 and 10.
/// </summary>
[System.Serializable]
public class StageDataToSave
{
    public int[] type;
    public int[] chipIndex;
    public int[] ang;
    public int[] time;
    public int hash;

    public StageDataToSave()
    {
        type = new int[100];
        chipIndex = new int[100];
        ang = new int[100];
        time = new int[3];
        time[0] = 30;
        time[1] = 20;
        time[2] = 10;
    }
}
