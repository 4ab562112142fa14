/*
 * Supplies the margins, alignments and row and column definitions that ResourceService uses to lay
 * out a request row as a label beside or above its control. Each property returns a new nested
 * instance, and each nested constructor builds new definition collections, so every read yields
 * objects that no other grid already holds. Two-column layouts give the control column 1.5 star
 * against the label column's 1 star.
 */
using Microsoft.Maui.Controls;
using ZalreTia.Forms.Interfaces;

namespace ZalreTia.Forms.Services;

public class RequestLayoutClass : IRequestLayout
{
    /// <summary>
    /// Contains the cell column span factor for the second row text box.
    /// </summary>
    private const double SplitColumnFactor = 1.5;

    /// <summary>
    /// A new LabelClass is built on each read, so changing its Margin field affects only that copy.
    /// </summary>
    public LabelClass Label => new();



    /// <summary>
    /// Each read builds a fresh one-column, one-row set, so assigning it to a grid does not share
    /// the collection with other grids.
    /// </summary>
    public GridOneRowOneColumnClass GridOneRowOneColumn => new();



    public GridTwoRowsOneColumnClass GridTwoRowsOneColumn => new();



    public GridOneRowTwoColumnClass GridOneRowTwoColumn => new();



    public GridTwoRowsTwoColumnsClass GridTwoRowsTwoColumns => new();


    /// <summary>
    /// The label margin is left 20, top 4, right 6, bottom 4; the label's right 6 and the control
    /// cell's left 6 together leave a 12-unit gap between label and control.
    /// </summary>
    public class LabelClass
    {
        public Thickness Margin = new(20, 4, 6, 4);
        public TextAlignment VerticalTextAlignment => TextAlignment.Center;
    }

    /// <summary>
    /// Contains the layout of the request a one row request.
    /// </summary>
    public class GridOneRowOneColumnClass
    {
        public ColumnDefinitionCollection ColumnDefinitions;
        public RowDefinitionCollection RowDefinitions;

        public GridOneRowOneColumnClass()
        {
            // A single star column takes the full width, and the single Auto row sizes to the
            // label's height.
            ColumnDefinitions = new ColumnDefinitionCollection()
                                {
                                    new ColumnDefinition
                                    {
                                        Width = GridLength.Star
                                    },
                                };

            RowDefinitions = new RowDefinitionCollection()
                             {
                                 new RowDefinition
                                 {
                                     Height = GridLength.Auto
                                 }
                             };
        }
    }

    /// <summary>
    /// Contains the layout of the request a two rows, one column request.
    /// </summary>
    public class GridTwoRowsOneColumnClass
    {
        /// <summary>
        /// Left and right 20 with no top or bottom margin; this class defines no columns, so the
        /// grid's columns are left to the caller.
        /// </summary>
        public Thickness TwoColumnControlMargin = new(20, 0, 20, 0);
        public RowDefinitionCollection RowDefinitions;

        public GridTwoRowsOneColumnClass()
        {
            // The Auto row fits the label, and the star row gives the control all remaining
            // height.
            RowDefinitions = new RowDefinitionCollection
                             {
                                 new RowDefinition
                                 {
                                     Height = GridLength.Auto
                                 },
                                 new RowDefinition
                                 {
                                     Height = GridLength.Star
                                 }
                             };
        }
    }

    /// <summary>
    /// Contains the layout of the request a one row, two column request.
    /// </summary>
    public class GridOneRowTwoColumnClass
    {
        public ColumnDefinitionCollection ColumnDefinitions;
        public LayoutOptions VerticalCenterLayoutOptions => LayoutOptions.Center;

        public RowDefinitionCollection RowDefinitions;

        public Thickness RightCellMargin;

        public GridOneRowTwoColumnClass()
        {
            // With 250 units of width, the first column gets 100 and the second gets 150, because
            // the ratio 1 : 1.5 splits the width into 2.5 shares.
            ColumnDefinitions = new ColumnDefinitionCollection
                                {
                                    new ColumnDefinition
                                    {
                                        Width = GridLength.Star
                                    },
                                    new ColumnDefinition
                                    {
                                        Width = new GridLength(SplitColumnFactor, GridUnitType.Star)
                                    },
                                };

            RowDefinitions = new RowDefinitionCollection
                             {
                                 new RowDefinition
                                 {
                                     Height = GridLength.Auto
                                 },
                             };

            // The right margin of 20 matches the label's left 20, so the row is inset evenly on
            // both sides.
            RightCellMargin = new Thickness(6, 0, 20, 0);
        }
    }

    /// <summary>
    /// Contains the layout of the request a two rows, two columns request.
    /// </summary>
    public class GridTwoRowsTwoColumnsClass
    {
        /// <summary>
        /// The second-row control also gets a top margin of 4, which spaces it from the first-row
        /// control.
        /// </summary>
        public Thickness TwoColumnsControlMargin = new(6, 0, 20, 0);
        public Thickness TwoColumnsBottomControlMargin = new(6, 4, 20, 0);
        public LayoutOptions VerticalCenterLayoutOptions => LayoutOptions.Center;
        public RowDefinitionCollection RowDefinitions;
        public ColumnDefinitionCollection ColumnDefinitions;

        public GridTwoRowsTwoColumnsClass()
        {
            // Both rows are Auto, so each row is as tall as its tallest child.
            RowDefinitions = new RowDefinitionCollection
                             {
                                 new RowDefinition
                                 {
                                     Height = GridLength.Auto
                                 },
                                 new RowDefinition
                                 {
                                     Height = GridLength.Auto
                                 }
                             };

            ColumnDefinitions = new ColumnDefinitionCollection
                                {
                                    new ColumnDefinition
                                    {
                                        Width = GridLength.Star
                                    },
                                    new ColumnDefinition
                                    {
                                        Width = new GridLength(SplitColumnFactor, GridUnitType.Star)
                                    }
                                };
        }
    }
}
