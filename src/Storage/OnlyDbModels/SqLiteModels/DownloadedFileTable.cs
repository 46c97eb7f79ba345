/*
 * Row shape for the DownloadedFileTable table, pairing a file id, marked as the key, with a user
 * id; both default to empty strings.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Numerics;

namespace LantaVia.Storage.OnlyDbModels.SqLiteModels;

[Table("DownloadedFileTable")]
public class DownloadedFileTable
{
    [Key]
    [Column("fileId")]
    public string fileId { get; set; } = string.Empty;

    [Column("userId")]
    public string userId { get; set; } = string.Empty;
}
