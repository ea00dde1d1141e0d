/*
 * Declares contracts that take a point list and return a hull or an optimized shape, plus enums
 * naming shape kinds and polygon subtypes, each with Unknown as its zero default.
 */
using System.Collections.Generic;

namespace AForge.Math.Geometry
{
    public interface IConvexHullAlgorithm
    {
        List<IntPoint> FindHull(List<IntPoint> points);
    }

    public interface IShapeOptimizer
    {
        List<IntPoint> OptimizeShape(List<IntPoint> shape);
    }

    public enum PolygonSubType
    {
        Unknown = 0,
        Trapezoid = 1,
        Parallelogram = 2,
        Rectangle = 3,
        Rhombus = 4,
        Square = 5,
        EquilateralTriangle = 6,
        IsoscelesTriangle = 7,
        RectangledTriangle = 8,
        RectangledIsoscelesTriangle = 9,
    }

    public enum ShapeType
    {
        Unknown = 0,
        Circle = 1,
        Triangle = 2,
        Quadrilateral = 3,
    }
}
