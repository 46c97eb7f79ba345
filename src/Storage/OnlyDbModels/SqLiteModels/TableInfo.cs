namespace LantaVia.Storage.OnlyDbModels.SqLiteModels;

public class TableInfo
{
    public int cid { get; set; }
    public string name { get; set; }
    public string type { get; set; }
    public bool notnull { get; set; }
    public string dflt_value { get; set; }
    public bool pk { get; set; }
}
