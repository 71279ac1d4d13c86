namespace NCheck.Core.Service
{
    public interface INCheckStanaloneService : INCheckService
    {
    }
}
