// Stand-in for the native engine library EDBCWrapper (see README.md): the geometry that the other areas use
// (primitives, padstacks, hierarchy, layout instances), defined in geometry.cpp.
//
// A polygon data object (kind "PolygonData") holds the C# point list: v["X"], v["Y"], one entry per point,
// where an entry whose Y is DBL_MAX is an arc-height marker (its X is the height of the arc from the point
// before it to the point after it). A parametric entry also keeps its Value texts in s["PX:<i>"]/s["PY:<i>"]
// (evaluated in r["Server"], else the object's variable server). d["Closed"], d["Sense"] (PolygonSense) and
// d["IsHole"]; its holes are its "PolygonData" children. Handles that C# wraps in a new PolygonData are owned
// (its finalizer deletes them): always hand out a fresh object (poly_make, poly_copy), never a stored one.
//
// Arc heights: the signed distance of the arc's mid point from its chord; > 0 bulges to the left of the
// chord's direction (a clockwise arc), < 0 to the right (counter-clockwise).
// 2D transform (kind "Transform"): scale, then mirror about the Y axis (x -> -x), then rotate by the
// rotation (radians, counter-clockwise), then offset. Transform3D (kind "Transform3D"): v["M"], a 4x4
// row-major matrix acting on column vectors (x, y, z, 1). A tessellation (kind "TesselationData"): v["T"],
// 9 doubles (x, y, z of three corners) per triangle.
#pragma once
#include "store.h"

#include <cmath>

struct P2 { double x = 0, y = 0; };

// An outline: its vertices, and for each the arc height of the edge leaving it (0: straight).
struct Ring {
    std::vector<P2> pts;
    std::vector<double> h;
    bool closed = true;
    void add(P2 p, double height = 0) { pts.push_back(p); h.push_back(height); }
};

// A region: an outline and its holes.
struct Shape {
    Ring outer;
    std::vector<Ring> holes;
};

// 2D transform, as a Transform object holds it (Values evaluated).
struct Xform2 {
    double scale = 1, rot = 0;
    bool mirror = false;
    double dx = 0, dy = 0;
    P2 apply(P2 p) const;
};

// Polygon data objects
Obj* poly_make(const Shape& s, Obj* owner = nullptr);  // a new PolygonData (closed, counter-clockwise sense)
Obj* poly_make(const Ring& r, Obj* owner = nullptr);
Obj* poly_copy(Obj* poly, Obj* owner = nullptr);       // a copy with its holes
Shape poly_shape(Obj* poly);                           // its outline and holes, Values evaluated

// Computations on shapes (arcs exact unless said otherwise)
Ring ring_box(double llx, double lly, double urx, double ury);           // counter-clockwise
Ring ring_circle(double cx, double cy, double r);                        // two counter-clockwise half arcs
std::vector<P2> ring_flatten(const Ring& r, double max_angle = M_PI / 180); // arcs as chords of at most max_angle
bool shape_bbox(const Shape& s, double& llx, double& lly, double& urx, double& ury); // false when empty
double shape_area(const Shape& s);                                       // holes subtracted
bool shape_contains(const Shape& s, P2 p);                               // the boundary counts as inside
double shape_distance(const Shape& a, const Shape& b);                   // 0 when they overlap or touch
void shape_transform(Shape& s, const Xform2& t);

// Boolean operations and offsetting (Boost.Geometry; arcs become chords of at most 1 degree).
enum BoolOp { OpUnite, OpIntersect, OpSubtract, OpXor };
// OpUnite unites a and b together; the others take the union of a against the union of b.
std::vector<Shape> shapes_bool(BoolOp op, const std::vector<Shape>& a, const std::vector<Shape>& b);
// Grows (offset > 0) or shrinks the shape; round corners with chord error tol, else mitred corners that
// reach out at most max_ext (no limit when max_ext <= 0).
std::vector<Shape> shape_expand(const Shape& s, double offset, double tol, bool round, double max_ext);
// A centre line widened by width: caps as PathEndCapStyle (0 round, 1 flat, 2 extended, 3 clipped = flat),
// corner as PathCornerStyle (0 round, 1 sharp, 2 mitred at miter_ratio times the half width).
std::vector<Shape> line_buffer(const std::vector<P2>& line, double width, int cap1, int cap2, int corner,
                               double miter_ratio = 2);

// Transforms
Xform2 xform_of(Obj* transform);                       // a Transform object's parts, evaluated
Obj* xform_make(const Xform2& t);                      // a new Transform object
Obj* xform3d_make(const double m[16]);                 // a new Transform3D object
bool xform3d_matrix(Obj* transform3d, double m[16]);   // its matrix; false for a null/dead handle

// Tessellations
Obj* tess_make(const std::vector<double>& triangles);  // 9 doubles per triangle
Obj* tess_prism(const Shape& s, double z0, double z1); // the closed surface of s extruded from z0 to z1
