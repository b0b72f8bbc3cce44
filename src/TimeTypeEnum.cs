/*
 * Selects which file timestamp drives filtering, sorting and archive naming.
 */
namespace RonDel_25;

public enum TimeTypeEnum
{
    All,
    Write,
    Create,
    Access,
    Today
}
