/*
 * Wraps one page of results together with its paging figures.
 */
namespace prireNo.Models;

public record PagedResponseOffset<T>
{
    public PagedResponseOffset(List<T> data, int pageNumber, int pageSize, int totalRecords)
    {
        Data = data;
        PageNumber = pageNumber;
        PageSize = pageSize;
        TotalRecords = totalRecords;
        // Rounds up so a partial last page still counts: 45 records at 10 per page gives 4.5, so 5
        // pages. A pageSize of 0 throws, because decimal division by zero throws.
        TotalPages = (int)Math.Ceiling((decimal)totalRecords / pageSize);
    }

    public int PageNumber { get; init; }
    public int PageSize { get; init; }
    public int TotalRecords { get; init; }
    public int TotalPages { get; init; }
    public List<T> Data { get; init; }
}
