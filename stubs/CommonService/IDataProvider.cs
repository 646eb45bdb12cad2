// Stand-in for the maker's DataProvider library: one open connection and its transaction.
namespace DataProvider
{
    public interface IDataProvider
    {
    }
}
