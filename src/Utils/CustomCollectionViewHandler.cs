/*
 * Empty subclass of the CollectionView handler, so it adds nothing to the base behaviour.
 */
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Controls.Handlers.Items;

namespace LantaVia.Utils;

public class CustomCollectionViewHandler : CollectionViewHandler
{
}
