/*
 * Typed resource lookup plus Grid rendering for request form rows. IRequestLayout exposes one
 * style group per layout shape, and each Render method places labels and control containers for
 * one of these shapes: one or two rows by one or two columns.
 */
using ZalreTia.Forms.Services;
using ZalreTia.Interfaces.Request.Controls;

namespace ZalreTia.Forms.Interfaces;

public interface IRequestLayout
{
    RequestLayoutClass.LabelClass Label { get; }
    RequestLayoutClass.GridOneRowOneColumnClass GridOneRowOneColumn { get; }
    RequestLayoutClass.GridTwoRowsOneColumnClass GridTwoRowsOneColumn { get; }
    RequestLayoutClass.GridOneRowTwoColumnClass GridOneRowTwoColumn { get; }
    RequestLayoutClass.GridTwoRowsTwoColumnsClass GridTwoRowsTwoColumns { get; }
}

public interface IResourceService
{
    T GetResource<T>(string resourceName) where T : class;

    IRequestLayout RequestLayout { get; }

    /// <summary>
    /// backgroundColor defaults to default(Color), which is null because Color is a class.
    /// </summary>
    void RenderOneRowOneColumn(Grid grid, Label rowLabel, Color backgroundColor = default);
    void RenderOneRowTwoColumn(Grid grid, Grid controlLayoutContainer, IRequestControlLabel requestControlLabel);
    void RenderTwoRowsOneColumn(Grid grid, Grid controlLayoutContainer, IRequestControlLabel requestControlLabel);

    /// <summary>
    /// Only this shape takes a second-row container and its own second-row label.
    /// </summary>
    void RenderTwoRowsTwoColumns(Grid grid, Grid controlLayoutContainer, IRequestControlLabel requestControlLabel,
        Grid secondRowLayoutControlContainer,
        Label secondRowLabel);
}
