/*
 * Header view for biography items; all of its loading comes from the generic header view base.
 */
using Elmevex.Attributes;
using Silphid.Showzup;

[ViewSize(152,116)]
[Asset("res://Views/ArtistBioHeaderView")]
public class ArtistBioHeaderView : ArtistItemHeaderView<ArtistBioHeader>
{
}
