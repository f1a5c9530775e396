/*
 * Formats a SemanticVersion as major.minor.patch text for Avalonia bindings, and parses edited
 * text back with SemanticVersion.Parse. Any other non-null value is shown as a fixed placeholder
 * string.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using GeneralUpdater.Models;

namespace GeneralUpdater.Converters;
public class VersionConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if(value is not null)
        {
            if(value is SemanticVersion semanticVersion)
            {
                return $"{semanticVersion.major}.{semanticVersion.minor}.{semanticVersion.patch}";
            }
            else
            {
                return "neznámá";
            }
        }

        // A null value passes through unchanged, so an unset binding stays empty instead of
        // showing the placeholder.
        return value;
    }

    public object? ConvertBack(object? value,
        Type targetType,
        object? parameter,
        CultureInfo culture
    )
    {
        if(value is string stringValue)
        {
            return SemanticVersion.Parse(stringValue);
        }

        return null;
    }
}
