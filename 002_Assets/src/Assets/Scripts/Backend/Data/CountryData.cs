/*
 * A country as a stored row: its id as key, and its name.
 */
using SimpleSQL;

public class CountryData
{
    [PrimaryKey]
    public int id { get; set; }
    public string name { get; set; }
}
