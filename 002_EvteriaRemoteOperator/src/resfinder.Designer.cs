internal class resfinder
{
    public resfinder()
    {
    }
}
