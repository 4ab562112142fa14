/*
 * Looks up application resources and arranges request rows in a Grid, pairing a label with a
 * control container in one of four shapes. Each Render method clears the grid and assigns row and
 * column definitions from RequestLayout. It then places the children with the attached Row, Column
 * and ColumnSpan properties and adds them. GetLabel reuses the request label when it is already a
 * Label, or else creates one from its value. ApplyLabelProperties gives every label the shared
 * margin and centred text.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ZalreTia.Forms.Interfaces;
using ZalreTia.Interfaces.Request.Controls;
using static Microsoft.Maui.Controls.Grid;

namespace ZalreTia.Forms.Services;

/// <summary>
/// Class ResourceService to handle all resources in the client application.
/// </summary>
public class ResourceService : IResourceService
{
    /// <summary>
    /// Gets a resource by the provided name and tries to parse to the expected type.
    /// </summary>
    /// <typeparam name="T">Type to parse the resource value to.</typeparam>
    /// <param name="resourceName">Name of the resource to get.</param>
    /// <returns>The resource value with the provided type or default if not found or not parsable.</returns>
    public T GetResource<T>(string resourceName)
        where T : class
    {
        _ = Application.Current.Resources.TryGetValue(resourceName, out object rtnValue);

        // Returns null when the key is missing or the stored value is not a T; for example, asking
        // for a Color under a key that holds a string gives null.
        return rtnValue as T;
    }

    /// <summary>
    /// Each read creates a new RequestLayoutClass, so the two definition reads below come from
    /// separate instances.
    /// </summary>
    public IRequestLayout RequestLayout => new RequestLayoutClass();

    public void RenderOneRowOneColumn(Grid grid, Label rowLabel, Color? backgroundColor = null)
    {
        // Clearing first removes children left from an earlier render, so rendering twice does not
        // stack duplicate views.
        grid.Children.Clear();

        grid.ColumnDefinitions = RequestLayout.GridOneRowOneColumn.ColumnDefinitions;
        grid.RowDefinitions = RequestLayout.GridOneRowOneColumn.RowDefinitions;

        // First column.
        SetRow(rowLabel, 0);
        SetColumn(rowLabel, 0);

        grid.Children.Add(rowLabel);
        // With no color given, the grid keeps whatever background it already has.
        if (backgroundColor != null)
        {
            grid.BackgroundColor = backgroundColor;
        }
    }

    public void RenderOneRowTwoColumn(Grid grid, Grid controlLayoutContainer, IRequestControlLabel requestControlLabel)
    {
        // The label is resolved before the grid is cleared; when an existing label is reused, its
        // margin is overwritten with the shared label margin.
        GetLabel(requestControlLabel, out Label label);

        grid.Children.Clear();

        grid.ColumnDefinitions = RequestLayout.GridOneRowTwoColumn.ColumnDefinitions;
        grid.RowDefinitions = RequestLayout.GridOneRowTwoColumn.RowDefinitions;
        controlLayoutContainer.Margin = RequestLayout.GridOneRowTwoColumn.RightCellMargin;
        controlLayoutContainer.VerticalOptions = RequestLayout.GridOneRowTwoColumn.VerticalCenterLayoutOptions;

        // First column.
        SetRow(label, 0);
        SetColumn(label, 0);

        // Second column.
        SetRow(controlLayoutContainer, 0);
        SetColumn(controlLayoutContainer, 1);

        grid.Children.Add(label);
        grid.Children.Add(controlLayoutContainer);
    }

    public void RenderTwoRowsOneColumn(Grid grid, Grid controlLayoutContainer, IRequestControlLabel requestControlLabel)
    {
        GetLabel(requestControlLabel, out Label label);

        grid.Children.Clear();

        // Column definitions are left as the grid already has them, and both children are spanned
        // across two columns.
        grid.RowDefinitions = RequestLayout.GridTwoRowsOneColumn.RowDefinitions;

        controlLayoutContainer.Margin = RequestLayout.GridTwoRowsOneColumn.TwoColumnControlMargin;

        // First row.
        SetRow(label, 0);
        SetColumn(label, 0);
        SetColumnSpan(label, 2);

        // Second row.
        SetRow(controlLayoutContainer, 1);
        SetColumn(controlLayoutContainer, 0);
        SetColumnSpan(controlLayoutContainer, 2);

        grid.Children.Add(label);
        grid.Children.Add(controlLayoutContainer);
    }

    public void RenderTwoRowsTwoColumns(Grid grid, Grid controlLayoutContainer, IRequestControlLabel requestControlLabel, Grid secondRowLayoutControlContainer, Label secondRowLabel)
    {
        GetLabel(requestControlLabel, out Label label);
        // The second-row label is used as given and only receives the shared margin and alignment,
        // whereas the first label may be created from a value.
        ApplyLabelProperties(secondRowLabel);

        controlLayoutContainer.Margin = RequestLayout.GridTwoRowsTwoColumns.TwoColumnsControlMargin;
        secondRowLayoutControlContainer.Margin = RequestLayout.GridTwoRowsTwoColumns.TwoColumnsBottomControlMargin;
        controlLayoutContainer.VerticalOptions = RequestLayout.GridTwoRowsTwoColumns.VerticalCenterLayoutOptions;
        secondRowLayoutControlContainer.VerticalOptions = RequestLayout.GridTwoRowsTwoColumns.VerticalCenterLayoutOptions;
        
        grid.Children.Clear();
        grid.RowDefinitions = RequestLayout.GridTwoRowsTwoColumns.RowDefinitions;
        grid.ColumnDefinitions = RequestLayout.GridTwoRowsTwoColumns.ColumnDefinitions;

        // First row.
        SetRow(label, 0);
        SetColumn(label, 0);

        SetRow(controlLayoutContainer, 0);
        SetColumn(controlLayoutContainer, 1);

        // Second row.
        SetRow(secondRowLabel, 1);
        SetColumn(secondRowLabel, 0);

        SetRow(secondRowLayoutControlContainer, 1);
        SetColumn(secondRowLayoutControlContainer, 1);

        grid.Children.Add(label);
        grid.Children.Add(controlLayoutContainer);

        grid.Children.Add(secondRowLabel);
        grid.Children.Add(secondRowLayoutControlContainer);
    }

    private void GetLabel(IRequestControlLabel requestControlLabel, out Label label)
    {
        // A request label that is itself a Label is placed directly, keeping its other properties.
        if (requestControlLabel is Label localLabel)
        {
            label = localLabel;
        }
        else
        {
            // Otherwise, a new Label is created that shows the text from GetValue.
            label = new()
            {
                Text = requestControlLabel.GetValue(),
            };
        }

        ApplyLabelProperties(label);
    }

    private void ApplyLabelProperties(Label label)
    {
        label.Margin = RequestLayout.Label.Margin;
        label.VerticalTextAlignment = RequestLayout.Label.VerticalTextAlignment;
    }
}
