/*
 * Pairs one composite key string with its translated phrase text.
 */
namespace ZalreTia.CommonNoninjectables.DTOs;

public class TranslationDto
{
    public string CompositeKey { get; set; }
    public string Phrase { get; set; }
}
