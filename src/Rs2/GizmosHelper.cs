/*
 * Maps entity, trigger-area and weather enum values to icon file names, plus a few fixed icon-name
 * constants. Each lookup is a pure function of its argument, and any value it does not list falls
 * back to a default name.
 */
using System;
using System.Runtime.CompilerServices;

namespace Rs2
{
    public static class GizmosHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static String getEntityGizmoIconName(EntityType.Value entityType)
        {
            // DropItem and BreakableEntity share the yellow icon, and any entity type not listed,
            // including future enum values, gets the grey one.
            switch (entityType)
            {
                case EntityType.Value.Player:
                    return "spawn_blue.png";
                case EntityType.Value.Supporter:
                    return "spawn_green.png";
                case EntityType.Value.Monster:
                    return "spawn_red.png";
                case EntityType.Value.DropItem:
                    return "spawn_yellow.png";
                case EntityType.Value.BreakableEntity:
                    return "spawn_yellow.png";
                default:
                    return "spawn_grey.png";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static String getTriggerAreaIconName(TriggerAreaType areaType)
        {
            // Unlike the other lookups, these names carry no ".png" extension, so callers receive
            // them exactly as written here.
            if (TriggerAreaType.Spawn == areaType)
                return "trigger_area";
            else if (TriggerAreaType.Weahter == areaType)
                return "weather_clean";
            else if (TriggerAreaType.StageEvent == areaType)
                return "StageEvent";

            // Any area type other than the three tested, Weahter included only by exact match,
            // gets this shared fallback name.
            return "NoneIcon2";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static String getWeatherIconName(WeatherType type)
        {
            // Clean weather has the clear-weather icon, not the "NoneIcon2" fallback.
            if (type == WeatherType.Clean)
                return "weather_clean.png";
            else if (type == WeatherType.Rain)
                return "weather_rain.png";
            else if (type == WeatherType.Snow)
                return "weather_snow.png";

            // Weather values other than Clean, Rain and Snow end up here and share the
            // trigger-area fallback name.
            return "NoneIcon2";
        }

        /// <summary>
        /// Fixed icon names for trigger and waypoint kinds that have no enum-based lookup.
        /// </summary>
        public const String populationTriggerIconName = "trigger_population.png";
        public const String breakableEntityTriggerIconName = "trigger_breakable.png";
        public const String waypointIconName = "waypoint.png";
    }
}
