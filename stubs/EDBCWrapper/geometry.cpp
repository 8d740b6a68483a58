// Stand-in for the native engine library EDBCWrapper (see README.md and geometry.h): polygon data
// (Geometry/PolygonData.cs, HoleIterator.cs), arcs (ArcData.cs), points (PointData.cs), tessellations
// (TesselationData.cs), R-trees (RTree.cs) and 2D/3D transforms (Utility/Transform.cs, Transform3D.cs).
// Plain formulas on the stored points; boolean operations and offsetting by Boost.Geometry.
//
// Choices where the callers leave the rule open:
// - Area is that of the region (holes subtracted), always >= 0. PointInPolygon counts the boundary as inside.
// - GetClosestPoint gives the nearest point of the boundary. GetClosestPoints gives a common point when the
//   two regions overlap.
// - GetIntersectionType: 0 apart, 1 touching only, 2 this inside the other, 3 the other inside this,
//   4 the same region, 5 overlapping in part.
// - Get2DAlphaShape keeps the Delaunay triangles whose circumradius is at most alpha and unites them.
// - GetPolygonWithoutArcs: each arc becomes pieces of at most maxArcAngle, fine enough for maxChordError,
//   and at most maxPoints new points.
// - R-tree: objects touch when their distance is within the tree's tolerance. TouchingGeometry and
//   ConnectedGeometry mark what they reach as visited and skip what is already visited in the current round;
//   increment_visit starts a new round first. Neither lists the object itself.
// - Transform + and Transform3D +: a + b applies a, then b. Transform3D.Transpose transposes the rotation
//   part. IsIdentity/IsEqual with rotation set compare the rotation part only.
#include "geometry.h"

#include <algorithm>
#include <array>
#include <cfloat>
#include <cmath>
#include <functional>
#include <set>

#define BOOST_ALLOW_DEPRECATED_HEADERS
#define BOOST_GEOMETRY_NO_ROBUSTNESS // no rescaling: computed corners and clipped edges stay where they are
#include <boost/geometry.hpp>
#include <boost/geometry/geometries/point_xy.hpp>
#include <boost/geometry/geometries/polygon.hpp>
#include <boost/geometry/geometries/multi_polygon.hpp>

namespace bg = boost::geometry;
using BPt = bg::model::d2::point_xy<double>;
using BPoly = bg::model::polygon<BPt, false, true>; // counter-clockwise, closed
using BMulti = bg::model::multi_polygon<BPoly>;
using BLine = bg::model::linestring<BPt>;

static const double kMarker = DBL_MAX;
static const double kStep = M_PI / 180; // chord angle for Boost and other approximations

// ---------------------------------------------------------------- plain vector maths

static P2 operator+(P2 a, P2 b) { return {a.x + b.x, a.y + b.y}; }
static P2 operator-(P2 a, P2 b) { return {a.x - b.x, a.y - b.y}; }
static P2 operator*(double k, P2 a) { return {k * a.x, k * a.y}; }
static double dot(P2 a, P2 b) { return a.x * b.x + a.y * b.y; }
static double cross(P2 a, P2 b) { return a.x * b.y - a.y * b.x; }
static double dist(P2 a, P2 b) { return std::hypot(a.x - b.x, a.y - b.y); }
static P2 rotate(P2 p, double ang, P2 c)
{
    double cs = std::cos(ang), sn = std::sin(ang);
    P2 d = p - c;
    return {c.x + cs * d.x - sn * d.y, c.y + sn * d.x + cs * d.y};
}

P2 Xform2::apply(P2 p) const
{
    P2 q = scale * p;
    if (mirror) q.x = -q.x;
    return rotate(q, rot, {0, 0}) + P2{dx, dy};
}

// The circle of an arc edge: centre, radius, start angle and signed sweep (counter-clockwise > 0).
struct ArcGeo {
    P2 c;
    double R = 0, a0 = 0, sweep = 0;
};

static bool arc_geo(P2 a, P2 b, double h, ArcGeo& g)
{
    double L = dist(a, b);
    if (L == 0 || h == 0) return false;
    P2 n = {-(b.y - a.y) / L, (b.x - a.x) / L};
    g.R = (L * L / 4 + h * h) / (2 * std::fabs(h));
    g.c = 0.5 * (a + b) + (h - (h > 0 ? g.R : -g.R)) * n;
    g.a0 = std::atan2(a.y - g.c.y, a.x - g.c.x);
    g.sweep = (h > 0 ? -4 : 4) * std::atan(2 * std::fabs(h) / L);
    return true;
}

static P2 arc_at(const ArcGeo& g, double t) { return g.c + g.R * P2{std::cos(g.a0 + g.sweep * t), std::sin(g.a0 + g.sweep * t)}; }

static bool on_arc(const ArcGeo& g, double ang)
{
    double d = std::fmod(g.sweep > 0 ? ang - g.a0 : g.a0 - ang, 2 * M_PI);
    if (d < 0) d += 2 * M_PI;
    return d <= std::fabs(g.sweep) + 1e-12;
}

static P2 seg_closest(P2 a, P2 b, P2 p)
{
    P2 d = b - a;
    double L2 = dot(d, d);
    if (L2 == 0) return a;
    return a + std::clamp(dot(p - a, d) / L2, 0.0, 1.0) * d;
}

static P2 edge_closest(P2 a, P2 b, double h, P2 p)
{
    ArcGeo g;
    if (!arc_geo(a, b, h, g)) return seg_closest(a, b, p);
    if (p.x != g.c.x || p.y != g.c.y) {
        double ang = std::atan2(p.y - g.c.y, p.x - g.c.x);
        if (on_arc(g, ang)) return g.c + g.R * P2{std::cos(ang), std::sin(ang)};
    }
    return dist(p, a) <= dist(p, b) ? a : b;
}

// Closest points of segments p1q1 and p2q2.
static void seg_seg(P2 p1, P2 q1, P2 p2, P2 q2, P2& c1, P2& c2)
{
    P2 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
    double a = dot(d1, d1), e = dot(d2, d2), f = dot(d2, r), s = 0, t = 0;
    if (a == 0 && e == 0) { c1 = p1; c2 = p2; return; }
    if (a == 0) t = std::clamp(f / e, 0.0, 1.0);
    else {
        double c = dot(d1, r);
        if (e == 0) s = std::clamp(-c / a, 0.0, 1.0);
        else {
            double b = dot(d1, d2), den = a * e - b * b;
            s = den != 0 ? std::clamp((b * f - c * e) / den, 0.0, 1.0) : 0;
            t = (b * s + f) / e;
            if (t < 0) { t = 0; s = std::clamp(-c / a, 0.0, 1.0); }
            else if (t > 1) { t = 1; s = std::clamp((b - c) / a, 0.0, 1.0); }
        }
    }
    c1 = p1 + s * d1;
    c2 = p2 + t * d2;
}

// ---------------------------------------------------------------- rings and shapes

static size_t edge_count(const Ring& r)
{
    size_t n = r.pts.size();
    return n < 2 ? 0 : r.closed ? n : n - 1;
}

static P2 edge_end(const Ring& r, size_t i) { return r.pts[(i + 1) % r.pts.size()]; }

static bool ring_has_arcs(const Ring& r)
{
    for (size_t i = 0; i < edge_count(r); ++i)
        if (r.h[i] != 0) return true;
    return false;
}

Ring ring_box(double llx, double lly, double urx, double ury)
{
    Ring r;
    r.add({llx, lly});
    r.add({urx, lly});
    r.add({urx, ury});
    r.add({llx, ury});
    return r;
}

Ring ring_circle(double cx, double cy, double rad)
{
    Ring r;
    r.add({cx + rad, cy}, -rad);
    r.add({cx - rad, cy}, -rad);
    return r;
}

// Arcs as pieces: at most max_angle each, fine enough for chord error err, at most max_new new points.
static std::vector<P2> flatten(const Ring& r, double max_angle, double err = 0, int max_new = -1)
{
    std::vector<P2> out;
    for (size_t i = 0; i < r.pts.size(); ++i) {
        out.push_back(r.pts[i]);
        ArcGeo g;
        if (i >= edge_count(r) || !arc_geo(r.pts[i], edge_end(r, i), r.h[i], g)) continue;
        double sw = std::fabs(g.sweep);
        int n = max_angle > 0 ? (int)std::ceil(sw / max_angle - 1e-9) : 1;
        if (err > 0 && err < g.R) n = std::max(n, (int)std::ceil(sw / (2 * std::acos(1 - err / g.R)) - 1e-9));
        if (max_new >= 0) n = std::min(n, max_new + 1);
        for (int k = 1; k < n; ++k) out.push_back(arc_at(g, (double)k / n));
    }
    return out;
}

std::vector<P2> ring_flatten(const Ring& r, double max_angle) { return flatten(r, max_angle); }

static double ring_signed_area(const Ring& r)
{
    double a = 0;
    size_t n = r.pts.size();
    for (size_t i = 0; i < n; ++i) a += cross(r.pts[i], r.pts[(i + 1) % n]) / 2;
    for (size_t i = 0; i < edge_count(r); ++i) {
        ArcGeo g;
        if (!arc_geo(r.pts[i], edge_end(r, i), r.h[i], g)) continue;
        double th = std::fabs(g.sweep);
        a += (r.h[i] < 0 ? 1 : -1) * g.R * g.R / 2 * (th - std::sin(th));
    }
    return a;
}

static double ring_perimeter(const Ring& r)
{
    double p = 0;
    for (size_t i = 0; i < edge_count(r); ++i) {
        ArcGeo g;
        p += arc_geo(r.pts[i], edge_end(r, i), r.h[i], g) ? g.R * std::fabs(g.sweep) : dist(r.pts[i], edge_end(r, i));
    }
    return p;
}

static void reverse_ring(Ring& r)
{
    size_t n = r.pts.size();
    Ring o;
    o.closed = r.closed;
    for (size_t k = 0; k < n; ++k) {
        if (r.closed) o.add(r.pts[(n - k) % n], -r.h[(2 * n - k - 1) % n]); // keeps the first point first
        else o.add(r.pts[n - 1 - k], k + 1 < n ? -r.h[n - 2 - k] : 0);
    }
    r = o;
}

static void orient(Ring& r, bool ccw)
{
    double a = ring_signed_area(r);
    if (a != 0 && (a > 0) != ccw) reverse_ring(r);
}

static void arc_bbox(P2 a, P2 b, double h, double& llx, double& lly, double& urx, double& ury)
{
    auto add = [&](P2 p) { llx = std::min(llx, p.x); lly = std::min(lly, p.y); urx = std::max(urx, p.x); ury = std::max(ury, p.y); };
    add(a);
    add(b);
    ArcGeo g;
    if (!arc_geo(a, b, h, g)) return;
    for (int k = 0; k < 4; ++k)
        if (on_arc(g, k * M_PI / 2)) add(g.c + g.R * P2{std::cos(k * M_PI / 2), std::sin(k * M_PI / 2)});
}

bool shape_bbox(const Shape& s, double& llx, double& lly, double& urx, double& ury)
{
    const Ring& r = s.outer;
    if (r.pts.empty()) { llx = lly = 1; urx = ury = 0; return false; }
    llx = urx = r.pts[0].x;
    lly = ury = r.pts[0].y;
    for (size_t i = 0; i < r.pts.size(); ++i)
        arc_bbox(r.pts[i], i < edge_count(r) ? edge_end(r, i) : r.pts[i], i < edge_count(r) ? r.h[i] : 0, llx, lly, urx, ury);
    return true;
}

double shape_area(const Shape& s)
{
    double a = std::fabs(ring_signed_area(s.outer));
    for (auto& h : s.holes) a -= std::fabs(ring_signed_area(h));
    return std::max(a, 0.0);
}

static P2 ring_closest(const Ring& r, P2 p)
{
    if (r.pts.empty()) return p;
    P2 best = r.pts[0];
    for (size_t i = 0; i < edge_count(r); ++i) {
        P2 q = edge_closest(r.pts[i], edge_end(r, i), r.h[i], p);
        if (dist(q, p) < dist(best, p)) best = q;
    }
    return best;
}

static P2 shape_closest(const Shape& s, P2 p)
{
    P2 best = ring_closest(s.outer, p);
    for (auto& h : s.holes) {
        P2 q = ring_closest(h, p);
        if (dist(q, p) < dist(best, p)) best = q;
    }
    return best;
}

// Strictly inside the closed ring: crossings of the chords, corrected by each arc's circular segment.
static bool ring_inside(const Ring& r, P2 p)
{
    size_t n = r.pts.size();
    if (n < 2) return false;
    bool in = false;
    for (size_t i = 0, j = n - 1; i < n; j = i++) {
        P2 a = r.pts[j], b = r.pts[i];
        if ((a.y > p.y) != (b.y > p.y) && p.x < a.x + (p.y - a.y) * (b.x - a.x) / (b.y - a.y)) in = !in;
    }
    for (size_t i = 0; i < n; ++i) {
        ArcGeo g;
        P2 a = r.pts[i], b = r.pts[(i + 1) % n];
        if (!arc_geo(a, b, r.h[i], g) || dist(p, g.c) >= g.R) continue;
        double side = cross(b - a, p - a) * r.h[i];
        if (side == 0) return (r.h[i] < 0) == (ring_signed_area(r) > 0); // on the chord: inside under an outward arc
        if (side > 0) in = !in;
    }
    return in;
}

static bool on_boundary(const Ring& r, P2 p)
{
    double size = 0;
    for (P2 q : r.pts) size = std::max({size, std::fabs(q.x), std::fabs(q.y)});
    return !r.pts.empty() && dist(ring_closest(r, p), p) <= 1e-12 * std::max(size, 1.0);
}

bool shape_contains(const Shape& s, P2 p)
{
    if (on_boundary(s.outer, p)) return true;
    if (!ring_inside(s.outer, p)) return false;
    for (auto& h : s.holes)
        if (ring_inside(h, p) && !on_boundary(h, p)) return false;
    return true;
}

void shape_transform(Shape& s, const Xform2& t)
{
    auto one = [&](Ring& r) {
        for (auto& p : r.pts) p = t.apply(p);
        for (auto& h : r.h) h *= std::fabs(t.scale) * (t.mirror ? -1 : 1);
    };
    one(s.outer);
    for (auto& h : s.holes) one(h);
}

static std::vector<std::pair<P2, P2>> boundary_segments(const Shape& s)
{
    std::vector<std::pair<P2, P2>> segs;
    auto one = [&](const Ring& r) {
        std::vector<P2> f = flatten(r, kStep);
        size_t n = f.size();
        if (n == 1) segs.push_back({f[0], f[0]});
        for (size_t i = 0; n > 1 && i < (r.closed ? n : n - 1); ++i) segs.push_back({f[i], f[(i + 1) % n]});
    };
    one(s.outer);
    for (auto& h : s.holes) one(h);
    return segs;
}

// Closest points of two boundaries: chords first, then settled on the exact edges.
static bool boundary_closest(const Shape& a, const Shape& b, P2& pa, P2& pb)
{
    auto sa = boundary_segments(a), sb = boundary_segments(b);
    if (sa.empty() || sb.empty()) return false;
    double best = DBL_MAX;
    for (auto& x : sa)
        for (auto& y : sb) {
            P2 c1, c2;
            seg_seg(x.first, x.second, y.first, y.second, c1, c2);
            if (dist(c1, c2) < best) { best = dist(c1, c2); pa = c1; pb = c2; }
        }
    for (int k = 0; k < 4 && best > 0; ++k) {
        P2 na = shape_closest(a, pb), nb = shape_closest(b, na);
        if (dist(na, nb) > best) break;
        pa = na;
        pb = nb;
        best = dist(na, nb);
    }
    return true;
}

static bool closest_points(const Shape& a, const Shape& b, P2& pa, P2& pb)
{
    if (a.outer.pts.empty() || b.outer.pts.empty()) return false;
    if (a.outer.closed && shape_contains(a, b.outer.pts[0])) { pa = pb = b.outer.pts[0]; return true; }
    if (b.outer.closed && shape_contains(b, a.outer.pts[0])) { pa = pb = a.outer.pts[0]; return true; }
    return boundary_closest(a, b, pa, pb);
}

// ---------------------------------------------------------------- Boost.Geometry

static BPoly to_boost(const Shape& s)
{
    BPoly bp;
    for (P2 q : flatten(s.outer, kStep)) bg::append(bp.outer(), BPt(q.x, q.y));
    for (auto& h : s.holes) {
        bp.inners().emplace_back();
        for (P2 q : flatten(h, kStep)) bg::append(bp.inners().back(), BPt(q.x, q.y));
    }
    bg::correct(bp);
    return bp;
}

static Ring from_boost_ring(const BPoly::ring_type& br)
{
    Ring r;
    for (auto& q : br) r.add({q.x(), q.y()});
    if (r.pts.size() > 1 && r.pts.front().x == r.pts.back().x && r.pts.front().y == r.pts.back().y) {
        r.pts.pop_back();
        r.h.pop_back();
    }
    return r;
}

static std::vector<Shape> from_boost(const BMulti& m)
{
    std::vector<Shape> out;
    for (auto& bp : m) {
        Shape s;
        s.outer = from_boost_ring(bp.outer());
        orient(s.outer, true);
        for (auto& in : bp.inners()) {
            s.holes.push_back(from_boost_ring(in));
            orient(s.holes.back(), false);
        }
        if (s.outer.pts.size() > 2) out.push_back(s);
    }
    return out;
}

static BMulti unite_all(const std::vector<Shape>& shapes)
{
    BMulti acc;
    for (auto& s : shapes) {
        if (ring_signed_area(s.outer) == 0) continue;
        BMulti next;
        bg::union_(acc, to_boost(s), next);
        acc = next;
    }
    return acc;
}

std::vector<Shape> shapes_bool(BoolOp op, const std::vector<Shape>& a, const std::vector<Shape>& b)
{
    BMulti out;
    if (op == OpUnite) {
        std::vector<Shape> all = a;
        all.insert(all.end(), b.begin(), b.end());
        return from_boost(unite_all(all));
    }
    BMulti ua = unite_all(a), ub = unite_all(b);
    if (op == OpIntersect) bg::intersection(ua, ub, out);
    else if (op == OpSubtract) bg::difference(ua, ub, out);
    else bg::sym_difference(ua, ub, out);
    return from_boost(out);
}

static int circle_points(double offset, double tol)
{
    double d = std::fabs(offset);
    if (tol <= 0 || tol >= d) return 90;
    return std::clamp((int)std::ceil(M_PI / std::acos(1 - tol / d)), 8, 720);
}

std::vector<Shape> shape_expand(const Shape& s, double offset, double tol, bool round, double max_ext)
{
    if (offset == 0) return {s};
    BMulti in, out;
    in.push_back(to_boost(s));
    bg::strategy::buffer::distance_symmetric<double> distance(offset);
    bg::strategy::buffer::side_straight side;
    bg::strategy::buffer::end_flat end;
    bg::strategy::buffer::point_circle point(circle_points(offset, tol));
    if (round) bg::buffer(in, out, distance, side, bg::strategy::buffer::join_round(circle_points(offset, tol)), end, point);
    else {
        double limit = max_ext > 0 ? std::max(1.0, max_ext / std::fabs(offset)) : 1e6;
        bg::buffer(in, out, distance, side, bg::strategy::buffer::join_miter(limit), end, point);
    }
    return from_boost(out);
}

std::vector<Shape> line_buffer(const std::vector<P2>& line, double width, int cap1, int cap2, int corner, double miter_ratio)
{
    double hw = std::fabs(width) / 2;
    if (line.empty() || hw == 0) return {};
    std::vector<Shape> parts;
    if (line.size() > 1) {
        BLine bl;
        for (P2 p : line) bg::append(bl, BPt(p.x, p.y));
        BMulti out;
        bg::strategy::buffer::distance_symmetric<double> distance(hw);
        bg::strategy::buffer::side_straight side;
        bg::strategy::buffer::end_flat end;
        bg::strategy::buffer::point_circle point(90);
        if (corner == 0) bg::buffer(bl, out, distance, side, bg::strategy::buffer::join_round(90), end, point);
        else bg::buffer(bl, out, distance, side, bg::strategy::buffer::join_miter(corner == 1 ? 1e6 : std::max(1.0, miter_ratio)), end, point);
        parts = from_boost(out);
    }
    // The caps: a half circle, or the end extended by the half width.
    auto cap = [&](P2 end, P2 towards, int style) {
        if (style == 0) { Shape c; c.outer = ring_circle(end.x, end.y, hw); parts.push_back(c); return; }
        if (style != 2) return;
        double L = dist(end, towards);
        P2 d = L > 0 ? (1 / L) * (end - towards) : P2{1, 0}, n = {-d.y, d.x};
        Shape sq;
        for (P2 q : {end + hw * n, end - hw * n, end - hw * n + hw * d, end + hw * n + hw * d}) sq.outer.add(q);
        orient(sq.outer, true);
        parts.push_back(sq);
    };
    cap(line.front(), line.size() > 1 ? line[1] : line.front(), line.size() > 1 ? cap1 : 0);
    if (line.size() > 1) cap(line.back(), line[line.size() - 2], cap2);
    return shapes_bool(OpUnite, parts, {});
}

double shape_distance(const Shape& a, const Shape& b)
{
    P2 pa, pb;
    return closest_points(a, b, pa, pb) ? dist(pa, pb) : DBL_MAX;
}

// ---------------------------------------------------------------- polygon data objects

static Obj* server_of(Obj* p)
{
    for (Obj* q = p; q; q = q->owner)
        if (Obj* s = q->ref("Server")) return s;
    return variable_server(p);
}

static std::string key(const char* axis, size_t i) { return std::string(axis) + ":" + std::to_string(i); }

// The point list, parametric entries evaluated.
static std::vector<P2> entries(Obj* p)
{
    std::vector<P2> e;
    auto& xs = p->v["X"];
    auto& ys = p->v["Y"];
    for (size_t i = 0; i < xs.size() && i < ys.size(); ++i) {
        P2 q{xs[i], ys[i]};
        auto tx = p->s.find(key("PX", i)), ty = p->s.find(key("PY", i));
        if (tx != p->s.end()) q.x = eval_or_zero(tx->second, server_of(p));
        if (ty != p->s.end()) q.y = eval_or_zero(ty->second, server_of(p));
        e.push_back(q);
    }
    return e;
}

static Ring ring_of(const std::vector<P2>& e, bool closed)
{
    Ring r;
    r.closed = closed;
    for (P2 q : e) {
        if (q.y == kMarker) { if (!r.h.empty()) r.h.back() = q.x; }
        else r.add(q);
    }
    if (!closed && !r.h.empty()) r.h.back() = 0;
    return r;
}

static std::vector<P2> entries_of(const Ring& r)
{
    std::vector<P2> e;
    for (size_t i = 0; i < r.pts.size(); ++i) {
        e.push_back(r.pts[i]);
        if (i < edge_count(r) && r.h[i] != 0) e.push_back({r.h[i], kMarker});
    }
    return e;
}

static void clear_texts(Obj* p)
{
    for (auto it = p->s.begin(); it != p->s.end();)
        it = it->first.compare(0, 3, "PX:") == 0 || it->first.compare(0, 3, "PY:") == 0 ? p->s.erase(it) : std::next(it);
}

static void set_entries(Obj* p, const std::vector<P2>& e)
{
    clear_texts(p);
    auto& xs = p->v["X"];
    auto& ys = p->v["Y"];
    xs.clear();
    ys.clear();
    for (P2 q : e) { xs.push_back(q.x); ys.push_back(q.y); }
}

static Ring own_ring(Obj* p) { return ring_of(entries(p), p->num("Closed", 1) != 0); }

static std::vector<Obj*> holes_of(Obj* p) { return kids(p, "PolygonData"); }

Shape poly_shape(Obj* p)
{
    Shape s;
    if (!p) return s;
    s.outer = own_ring(p);
    for (Obj* h : holes_of(p)) {
        s.holes.push_back(own_ring(h));
        s.holes.back().closed = true;
    }
    return s;
}

static Obj* make_poly(const Ring& r, Obj* owner, bool hole)
{
    Obj* p = make("PolygonData", owner);
    p->d["Closed"] = r.closed;
    p->d["Sense"] = hole ? 1 : 2;
    if (hole) p->d["IsHole"] = 1;
    set_entries(p, entries_of(r));
    return p;
}

Obj* poly_make(const Shape& s, Obj* owner)
{
    Obj* p = make_poly(s.outer, owner, false);
    for (auto& h : s.holes) make_poly(h, p, true);
    return p;
}

Obj* poly_make(const Ring& r, Obj* owner) { return make_poly(r, owner, false); }

Obj* poly_copy(Obj* poly, Obj* owner) { return poly ? clone(poly, owner) : nullptr; }

// Writes a shape back into the object and its holes (same number of holes), dropping parametric texts.
static void store_shape(Obj* p, const Shape& s)
{
    set_entries(p, entries_of(s.outer));
    auto hs = holes_of(p);
    for (size_t i = 0; i < hs.size() && i < s.holes.size(); ++i) set_entries(hs[i], entries_of(s.holes[i]));
}

static std::vector<Obj*> make_polys(const std::vector<Shape>& shapes)
{
    std::vector<Obj*> out;
    for (auto& s : shapes) out.push_back(poly_make(s));
    return out;
}

static std::vector<Shape> shapes_of(void** hs, int32_t n, const char* fn, bool& ok)
{
    std::vector<Shape> out;
    for (int32_t i = 0; i < n; ++i) {
        Obj* p = need(hs ? hs[i] : nullptr, fn, "PolygonData");
        if (!p) { ok = false; continue; }
        out.push_back(poly_shape(p));
    }
    return out;
}

#define POLY(fn) Obj* p = need(h, #fn, "PolygonData")

// A closed ring has no repeated end point: a last point equal to the first is dropped.
static void drop_closing_point(Obj* p)
{
    auto& xs = p->v["X"];
    auto& ys = p->v["Y"];
    size_t n = xs.size();
    if (!p->num("Closed") || n < 2 || xs[n - 1] != xs[0] || ys[n - 1] != ys[0]) return;
    xs.pop_back();
    ys.pop_back();
    p->s.erase(key("PX", n - 1));
    p->s.erase(key("PY", n - 1));
}

EXPORT void* EDBPolygonData_Create(const double* xs, const double* ys, int32_t cnt, int32_t sense, int32_t closed)
{
    LOCK;
    Obj* p = make("PolygonData", nullptr);
    p->d["Closed"] = closed != 0;
    p->d["Sense"] = sense;
    std::vector<P2> e;
    for (int32_t i = 0; xs && ys && i < cnt; ++i) e.push_back({xs[i], ys[i]});
    set_entries(p, e);
    drop_closing_point(p);
    return p;
}

EXPORT void* EDBPolygonData_CreateValue(void** xs, void** ys, int32_t size, int32_t sense, int32_t closed)
{
    LOCK;
    Obj* p = make("PolygonData", nullptr);
    p->d["Closed"] = closed != 0;
    p->d["Sense"] = sense;
    for (int32_t i = 0; xs && ys && i < size; ++i) {
        if (!p->ref("Server")) p->r["Server"] = value_server(xs[i]) ? value_server(xs[i]) : value_server(ys[i]);
        Obj* srv = server_of(p);
        std::string tx = value_text(xs[i]), ty = value_text(ys[i]);
        p->v["X"].push_back(eval_or_zero(tx, srv));
        p->v["Y"].push_back(eval_or_zero(ty, srv));
        if (is_parametric(tx, srv)) p->s[key("PX", i)] = tx;
        if (is_parametric(ty, srv)) p->s[key("PY", i)] = ty;
    }
    drop_closing_point(p);
    return p;
}

DELETE_FN(EDBPolygonData_Delete)

EXPORT void EDBPolygonData_Clear(void* h)
{
    LOCK;
    POLY(EDBPolygonData_Clear);
    if (!p) return;
    set_entries(p, {});
    for (Obj* hole : holes_of(p)) kill(hole);
}

EXPORT int32_t EDBPolygonData_Size(void* h)
{
    LOCK;
    POLY(EDBPolygonData_Size);
    return p ? (int32_t)p->v["X"].size() : 0;
}

static bool entry_parametric(Obj* p, size_t i)
{
    for (const char* axis : {"PX", "PY"}) {
        auto it = p->s.find(key(axis, i));
        if (it != p->s.end() && is_parametric(it->second, server_of(p))) return true;
    }
    return false;
}

static bool index_ok(Obj* p, int32_t idx, const char* fn)
{
    if (idx >= 0 && (size_t)idx < p->v["X"].size()) return true;
    error(std::string(fn) + ": no point " + std::to_string(idx));
    return false;
}

EXPORT bool EDBPolygonData_GetPoint(void* h, int32_t idx, double* x, double* y)
{
    LOCK;
    POLY(EDBPolygonData_GetPoint);
    if (!p || !index_ok(p, idx, "EDBPolygonData_GetPoint") || entry_parametric(p, idx)) return false;
    P2 q = entries(p)[idx];
    if (x) *x = q.x;
    if (y) *y = q.y;
    return true;
}

EXPORT bool EDBPolygonData_GetPointValue(void* h, int32_t idx, void** x, void** y)
{
    LOCK;
    POLY(EDBPolygonData_GetPointValue);
    if (!p || !index_ok(p, idx, "EDBPolygonData_GetPointValue")) return false;
    auto text = [&](const char* axis, double num) {
        auto it = p->s.find(key(axis, idx));
        return it != p->s.end() ? it->second : fmt(num);
    };
    if (x) *x = new_value(text("PX", p->v["X"][idx]), server_of(p));
    if (y) *y = new_value(text("PY", p->v["Y"][idx]), server_of(p));
    return true;
}

EXPORT bool EDBPolygonData_SetPoint(void* h, int32_t idx, double x, double y)
{
    LOCK;
    POLY(EDBPolygonData_SetPoint);
    if (!p) return false;
    if (idx == -1) {
        idx = (int32_t)p->v["X"].size();
        p->v["X"].push_back(x);
        p->v["Y"].push_back(y);
    } else if (!index_ok(p, idx, "EDBPolygonData_SetPoint")) return false;
    p->v["X"][idx] = x;
    p->v["Y"][idx] = y;
    p->s.erase(key("PX", idx));
    p->s.erase(key("PY", idx));
    return true;
}

EXPORT bool EDBPolygonData_SetPointValue(void* h, int32_t idx, void* x, void* y)
{
    LOCK;
    POLY(EDBPolygonData_SetPointValue);
    if (!p) return false;
    if (idx != -1 && !index_ok(p, idx, "EDBPolygonData_SetPointValue")) return false;
    if (!p->ref("Server")) p->r["Server"] = value_server(x) ? value_server(x) : value_server(y);
    Obj* srv = server_of(p);
    std::string tx = value_text(x), ty = value_text(y);
    if (!EDBPolygonData_SetPoint(p, idx, eval_or_zero(tx, srv), eval_or_zero(ty, srv))) return false;
    if (idx == -1) idx = (int32_t)p->v["X"].size() - 1;
    if (is_parametric(tx, srv)) p->s[key("PX", idx)] = tx;
    if (is_parametric(ty, srv)) p->s[key("PY", idx)] = ty;
    return true;
}

EXPORT bool EDBPolygonData_IsParametric(void* h)
{
    LOCK;
    POLY(EDBPolygonData_IsParametric);
    if (!p) return false;
    std::vector<Obj*> all = holes_of(p);
    all.push_back(p);
    for (Obj* q : all)
        for (size_t i = 0; i < q->v["X"].size(); ++i)
            if (entry_parametric(q, i)) return true;
    return false;
}

EXPORT bool EDBPolygonData_IsClosed(void* h) { LOCK; POLY(EDBPolygonData_IsClosed); return p && p->num("Closed", 1) != 0; }
EXPORT bool EDBPolygonData_IsHole(void* h) { LOCK; POLY(EDBPolygonData_IsHole); return p && p->num("IsHole") != 0; }
EXPORT bool EDBPolygonData_HasArcs(void* h) { LOCK; POLY(EDBPolygonData_HasArcs); return p && ring_has_arcs(own_ring(p)); }

EXPORT bool EDBPolygonData_IsCircle(void* h)
{
    LOCK;
    POLY(EDBPolygonData_IsCircle);
    if (!p) return false;
    Ring r = own_ring(p);
    if (!r.closed || r.pts.empty()) return false;
    double total = 0;
    ArcGeo first;
    for (size_t i = 0; i < edge_count(r); ++i) {
        ArcGeo g;
        if (!arc_geo(r.pts[i], edge_end(r, i), r.h[i], g)) return false;
        if (i == 0) first = g;
        double tol = 1e-9 * std::max(1.0, first.R);
        if (dist(g.c, first.c) > tol || std::fabs(g.R - first.R) > tol || (g.sweep > 0) != (first.sweep > 0)) return false;
        total += std::fabs(g.sweep);
    }
    return std::fabs(total - 2 * M_PI) < 1e-9;
}

EXPORT bool EDBPolygonData_IsBox(void* h)
{
    LOCK;
    POLY(EDBPolygonData_IsBox);
    if (!p) return false;
    Ring r = own_ring(p);
    if (!r.closed || r.pts.size() != 4 || ring_has_arcs(r)) return false;
    bool even_horizontal = r.pts[0].y == r.pts[1].y;
    for (size_t i = 0; i < 4; ++i) {
        P2 a = r.pts[i], b = r.pts[(i + 1) % 4];
        bool horizontal = (i % 2 == 0) == even_horizontal;
        if (horizontal ? (a.y != b.y || a.x == b.x) : (a.x != b.x || a.y == b.y)) return false;
    }
    return true;
}

static std::vector<P2> dedupe(const std::vector<P2>& f, double tol)
{
    std::vector<P2> out;
    for (P2 q : f)
        if (out.empty() || dist(out.back(), q) > tol) out.push_back(q);
    while (out.size() > 1 && dist(out.front(), out.back()) <= tol) out.pop_back();
    return out;
}

// The first pair of chords of the closed outline that meet (within tol) other than at their shared point,
// and where: a crossing point, or (tip) the shared point of two neighbours that fold back over each other.
static bool first_crossing(const std::vector<P2>& f, double tol, size_t& ei, size_t& ej, P2& at, size_t& tip)
{
    tip = SIZE_MAX;
    size_t n = f.size();
    for (size_t i = 0; i < n; ++i)
        for (size_t j = i + 1; j < n; ++j) {
            P2 a = f[i], b = f[(i + 1) % n], c = f[j], d = f[(j + 1) % n];
            bool neighbours = j == i + 1 || (i == 0 && j == n - 1);
            if (neighbours) {
                // Neighbours meet at their shared point; they cross only by folding back over each other.
                P2 u = j == i + 1 ? b - a : a - b, w = j == i + 1 ? d - c : c - d;
                if (std::fabs(cross(u, w)) <= tol * std::hypot(u.x, u.y) && dot(u, w) < 0 && n > 2) {
                    ei = i; ej = j; at = j == i + 1 ? b : a;
                    tip = j == i + 1 ? j : 0;
                    return true;
                }
                continue;
            }
            P2 c1, c2;
            seg_seg(a, b, c, d, c1, c2);
            if (dist(c1, c2) <= tol) { ei = i; ej = j; at = c1; return true; }
        }
    return false;
}

EXPORT bool EDBPolygonData_HasSelfIntersections(void* h, double tol)
{
    LOCK;
    POLY(EDBPolygonData_HasSelfIntersections);
    if (!p) return false;
    size_t i, j, tip;
    P2 at;
    tol = std::max(tol, 0.0);
    return first_crossing(dedupe(flatten(own_ring(p), kStep), tol), tol, i, j, at, tip);
}

EXPORT bool EDBPolygonData_RemoveSelfIntersections(void* h, double tol, LongVecCb cb)
{
    LOCK;
    POLY(EDBPolygonData_RemoveSelfIntersections);
    if (!p) return false;
    Shape s = poly_shape(p);
    tol = std::max(tol, 0.0);
    std::vector<std::vector<P2>> todo{dedupe(flatten(s.outer, kStep), tol)}, loops;
    bool crossed = false;
    // Cuts off folded-back spikes and splits the outline at each crossing into two loops, until no loop
    // crosses itself.
    for (int guard = 0; !todo.empty() && guard < 100000; ++guard) {
        std::vector<P2> f = todo.back();
        todo.pop_back();
        size_t i, j, tip;
        P2 at;
        if (f.size() < 3 || !first_crossing(f, tol, i, j, at, tip)) { loops.push_back(f); continue; }
        crossed = true;
        if (tip != SIZE_MAX) {
            f.erase(f.begin() + tip);
            todo.push_back(dedupe(f, tol));
            continue;
        }
        std::vector<P2> one{at}, two{at};
        for (size_t k = i + 1; k <= j; ++k) one.push_back(f[k]);
        for (size_t k = j + 1; k != i + 1 + f.size(); ++k) two.push_back(f[k % f.size()]);
        for (auto* part : {&one, &two}) {
            std::vector<P2> clean = dedupe(*part, tol);
            if (clean.size() > 2) todo.push_back(clean);
        }
    }
    std::vector<Shape> parts;
    for (auto& f : loops) {
        Shape part;
        for (P2 q : f) part.outer.add(q);
        if (!crossed) part.outer = s.outer; // nothing crossed: the outline as it is, arcs kept
        if (std::fabs(ring_signed_area(part.outer)) <= tol * tol) continue;
        orient(part.outer, true);
        parts.push_back(part);
    }
    if (!s.holes.empty()) {
        std::vector<Shape> holes;
        for (auto& hr : s.holes) holes.push_back(Shape{hr, {}});
        parts = shapes_bool(OpSubtract, parts, holes);
    }
    ret_objs(cb, make_polys(parts));
    return true;
}

EXPORT bool EDBPolygonData_IsConvex(void* h)
{
    LOCK;
    POLY(EDBPolygonData_IsConvex);
    if (!p) return false;
    std::vector<P2> f = flatten(own_ring(p), kStep);
    size_t n = f.size();
    if (n < 3) return false;
    int sign = 0;
    double turning = 0;
    for (size_t i = 0; i < n; ++i) {
        P2 u = f[(i + 1) % n] - f[i], w = f[(i + 2) % n] - f[(i + 1) % n];
        double c = cross(u, w);
        if (c != 0) {
            if (sign && (c > 0) != (sign > 0)) return false;
            sign = c > 0 ? 1 : -1;
        }
        turning += std::atan2(c, dot(u, w));
    }
    return sign != 0 && std::fabs(std::fabs(turning) - 2 * M_PI) < 1e-6;
}

EXPORT double EDBPolygonData_Area(void* h) { LOCK; POLY(EDBPolygonData_Area); return p ? shape_area(poly_shape(p)) : 0; }

static bool transform_poly(void* h, const char* fn, const Xform2& t, P2 about)
{
    Obj* p = need(h, fn, "PolygonData");
    if (!p) return false;
    Shape s = poly_shape(p);
    Xform2 to{1, 0, false, -about.x, -about.y};
    shape_transform(s, to);
    Xform2 back = t;
    back.dx += about.x;
    back.dy += about.y;
    shape_transform(s, back);
    store_shape(p, s);
    return true;
}

EXPORT bool EDBPolygonData_Move(void* h, double vx, double vy) { LOCK; return transform_poly(h, "EDBPolygonData_Move", {1, 0, false, vx, vy}, {0, 0}); }
EXPORT bool EDBPolygonData_Rotate(void* h, double ang, double cx, double cy) { LOCK; return transform_poly(h, "EDBPolygonData_Rotate", {1, ang, false, 0, 0}, {cx, cy}); }
EXPORT bool EDBPolygonData_Scale(void* h, double f, double cx, double cy) { LOCK; return transform_poly(h, "EDBPolygonData_Scale", {f, 0, false, 0, 0}, {cx, cy}); }
EXPORT bool EDBPolygonData_MirrorX(void* h, double x) { LOCK; return transform_poly(h, "EDBPolygonData_MirrorX", {1, 0, true, 0, 0}, {x, 0}); }

EXPORT bool EDBPolygonData_GetBBox(void* h, double* llx, double* lly, double* urx, double* ury)
{
    LOCK;
    POLY(EDBPolygonData_GetBBox);
    double a = 1, b = 1, c = 0, d = 0;
    bool ok = p && shape_bbox(poly_shape(p), a, b, c, d);
    if (llx) *llx = a;
    if (lly) *lly = b;
    if (urx) *urx = c;
    if (ury) *ury = d;
    return ok;
}

static std::vector<P2> hull(std::vector<P2> pts)
{
    std::sort(pts.begin(), pts.end(), [](P2 a, P2 b) { return a.x < b.x || (a.x == b.x && a.y < b.y); });
    pts.erase(std::unique(pts.begin(), pts.end(), [](P2 a, P2 b) { return a.x == b.x && a.y == b.y; }), pts.end());
    if (pts.size() < 3) return pts;
    std::vector<P2> hl(2 * pts.size());
    size_t k = 0;
    for (size_t i = 0; i < pts.size(); ++i) {
        while (k >= 2 && cross(hl[k - 1] - hl[k - 2], pts[i] - hl[k - 2]) <= 0) --k;
        hl[k++] = pts[i];
    }
    for (size_t i = pts.size() - 1, t = k + 1; i-- > 0;) {
        while (k >= t && cross(hl[k - 1] - hl[k - 2], pts[i] - hl[k - 2]) <= 0) --k;
        hl[k++] = pts[i];
    }
    hl.resize(k - 1);
    return hl;
}

EXPORT void* EDBPolygonData_GetConvexHull(const double* xs, const double* ys, int32_t cnt)
{
    LOCK;
    std::vector<P2> pts;
    for (int32_t i = 0; xs && ys && i < cnt; ++i)
        if (ys[i] != kMarker) pts.push_back({xs[i], ys[i]});
    Ring r;
    for (P2 q : hull(pts)) r.add(q);
    return poly_make(r);
}

// Smallest circle around the points (Welzl, incremental).
static void enclosing_circle(std::vector<P2> pts, P2& c, double& rad)
{
    c = {0, 0};
    rad = 0;
    if (pts.empty()) return;
    auto circle2 = [](P2 a, P2 b, P2& cc, double& rr) { cc = 0.5 * (a + b); rr = dist(a, b) / 2; };
    auto circle3 = [&](P2 a, P2 b, P2 d, P2& cc, double& rr) {
        P2 u = b - a, w = d - a;
        double den = 2 * cross(u, w);
        if (den == 0) { // collinear: the widest pair
            circle2(a, b, cc, rr);
            P2 c2; double r2;
            circle2(a, d, c2, r2);
            if (r2 > rr) { cc = c2; rr = r2; }
            circle2(b, d, c2, r2);
            if (r2 > rr) { cc = c2; rr = r2; }
            return;
        }
        double uu = dot(u, u), ww = dot(w, w);
        cc = a + P2{(w.y * uu - u.y * ww) / den, (u.x * ww - w.x * uu) / den};
        rr = dist(cc, a);
    };
    auto in = [&](P2 p) { return dist(p, c) <= rad * (1 + 1e-12) + 1e-15; };
    c = pts[0];
    for (size_t i = 1; i < pts.size(); ++i) {
        if (in(pts[i])) continue;
        c = pts[i];
        rad = 0;
        for (size_t j = 0; j < i; ++j) {
            if (in(pts[j])) continue;
            circle2(pts[i], pts[j], c, rad);
            for (size_t k = 0; k < j; ++k)
                if (!in(pts[k])) circle3(pts[i], pts[j], pts[k], c, rad);
        }
    }
}

static bool bounding_circle(void* h, const char* fn, P2& c, double& rad)
{
    Obj* p = need(h, fn, "PolygonData");
    if (!p) return false;
    Ring r = own_ring(p);
    std::vector<P2> pts = flatten(r, kStep);
    for (size_t i = 0; i < edge_count(r); ++i) { // the arcs' extreme points
        ArcGeo g;
        if (arc_geo(r.pts[i], edge_end(r, i), r.h[i], g))
            for (int k = 0; k < 4; ++k)
                if (on_arc(g, k * M_PI / 2)) pts.push_back(g.c + g.R * P2{std::cos(k * M_PI / 2), std::sin(k * M_PI / 2)});
    }
    enclosing_circle(pts, c, rad);
    return !pts.empty();
}

EXPORT bool EDBPolygonData_GetBoundingCircleCenter(void* h, double* x, double* y)
{
    LOCK;
    P2 c;
    double rad;
    bool ok = bounding_circle(h, "EDBPolygonData_GetBoundingCircleCenter", c, rad);
    if (x) *x = c.x;
    if (y) *y = c.y;
    return ok;
}

EXPORT double EDBPolygonData_GetBoundingCircleRadius(void* h)
{
    LOCK;
    P2 c;
    double rad;
    return bounding_circle(h, "EDBPolygonData_GetBoundingCircleRadius", c, rad) ? rad : 0;
}

EXPORT bool EDBPolygonData_PointInPolygon(void* h, double px, double py)
{
    LOCK;
    POLY(EDBPolygonData_PointInPolygon);
    return p && shape_contains(poly_shape(p), {px, py});
}

EXPORT bool EDBPolygonData_CircleIntersectsPolygon(void* h, double cx, double cy, double r)
{
    LOCK;
    POLY(EDBPolygonData_CircleIntersectsPolygon);
    if (!p) return false;
    Shape s = poly_shape(p);
    P2 c{cx, cy};
    return shape_contains(s, c) || dist(shape_closest(s, c), c) <= r;
}

EXPORT int32_t EDBPolygonData_GetIntersectionType(void* h, void* o, double tol)
{
    LOCK;
    Obj* p = need(h, "EDBPolygonData_GetIntersectionType", "PolygonData");
    Obj* q = need(o, "EDBPolygonData_GetIntersectionType", "PolygonData");
    if (!p || !q) return 0;
    Shape a = poly_shape(p), b = poly_shape(q);
    if (shape_distance(a, b) > tol) return 0;
    double inter = 0;
    for (auto& s : shapes_bool(OpIntersect, {a}, {b})) inter += shape_area(s);
    double aa = shape_area(a), ab = shape_area(b);
    // Areas that agree to 1e-6 are the same: the overlay's computed points carry rounding noise.
    double eps = std::max(tol * (ring_perimeter(a.outer) + ring_perimeter(b.outer)), 1e-6 * std::max(aa, ab));
    if (inter <= eps) return 1;
    bool a_in = std::fabs(inter - aa) <= eps, b_in = std::fabs(inter - ab) <= eps;
    return a_in && b_in ? 4 : a_in ? 2 : b_in ? 3 : 5;
}

EXPORT bool EDBPolygonData_GetClosestPoint(void* h, double x, double y, double* cx, double* cy)
{
    LOCK;
    POLY(EDBPolygonData_GetClosestPoint);
    if (!p || p->v["X"].empty()) return false;
    P2 c = shape_closest(poly_shape(p), {x, y});
    if (cx) *cx = c.x;
    if (cy) *cy = c.y;
    return true;
}

EXPORT bool EDBPolygonData_GetClosestPoints(void* h, void* o, double* x1, double* y1, double* x2, double* y2)
{
    LOCK;
    Obj* p = need(h, "EDBPolygonData_GetClosestPoints", "PolygonData");
    Obj* q = need(o, "EDBPolygonData_GetClosestPoints", "PolygonData");
    P2 a, b;
    if (!p || !q || !closest_points(poly_shape(p), poly_shape(q), a, b)) return false;
    *x1 = a.x; *y1 = a.y; *x2 = b.x; *y2 = b.y;
    return true;
}

EXPORT bool EDBPolygonData_Unite(void** hs, int32_t n, LongVecCb cb)
{
    LOCK;
    bool ok = true;
    auto a = shapes_of(hs, n, "EDBPolygonData_Unite", ok);
    if (!ok) return false;
    ret_objs(cb, make_polys(shapes_bool(OpUnite, a, {})));
    return true;
}

static bool bool_entry(BoolOp op, const char* fn, void** h1, int32_t n1, void** h2, int32_t n2, LongVecCb cb)
{
    bool ok = true;
    auto a = shapes_of(h1, n1, fn, ok), b = shapes_of(h2, n2, fn, ok);
    if (!ok) return false;
    ret_objs(cb, make_polys(shapes_bool(op, a, b)));
    return true;
}

EXPORT bool EDBPolygonData_Intersect(void** h1, int32_t n1, void** h2, int32_t n2, LongVecCb cb) { LOCK; return bool_entry(OpIntersect, "EDBPolygonData_Intersect", h1, n1, h2, n2, cb); }
EXPORT bool EDBPolygonData_Subtract(void** h1, int32_t n1, void** h2, int32_t n2, LongVecCb cb) { LOCK; return bool_entry(OpSubtract, "EDBPolygonData_Subtract", h1, n1, h2, n2, cb); }
EXPORT bool EDBPolygonData_Xor(void** h1, int32_t n1, void** h2, int32_t n2, LongVecCb cb) { LOCK; return bool_entry(OpXor, "EDBPolygonData_Xor", h1, n1, h2, n2, cb); }

EXPORT bool EDBPolygonData_Expand(void* h, double offset, double tol, int32_t round, double trunc, LongVecCb cb)
{
    LOCK;
    POLY(EDBPolygonData_Expand);
    if (!p) return false;
    ret_objs(cb, make_polys(shape_expand(poly_shape(p), offset, tol, round != 0, trunc)));
    return true;
}

EXPORT bool EDBPolygonData_AddHole(void* h, void* hole)
{
    LOCK;
    POLY(EDBPolygonData_AddHole);
    Obj* q = need(hole, "EDBPolygonData_AddHole", "PolygonData");
    if (!p || !q) return false;
    Obj* c = clone(q, p);
    for (Obj* inner : holes_of(c)) kill(inner);
    c->d["IsHole"] = 1;
    c->d["Closed"] = 1;
    c->d["Sense"] = 1;
    return true;
}

EXPORT void* EDBPolygonData_GetPolygonWithoutArcs(void* h, double maxChordError, double maxArcAngle, int32_t maxPoints)
{
    LOCK;
    POLY(EDBPolygonData_GetPolygonWithoutArcs);
    if (!p) return nullptr;
    auto plain = [&](const Ring& r) {
        Ring o;
        o.closed = r.closed;
        for (P2 q : flatten(r, maxArcAngle, maxChordError, maxPoints)) o.add(q);
        return o;
    };
    Shape s = poly_shape(p);
    Obj* out = clone(p, nullptr);
    set_entries(out, entries_of(plain(s.outer)));
    auto hs = holes_of(out);
    for (size_t i = 0; i < hs.size() && i < s.holes.size(); ++i) set_entries(hs[i], entries_of(plain(s.holes[i])));
    return out;
}

EXPORT bool EDBPolygonData_GetPointsInIntendedSense(void* h, int32_t npts, DblVecCb xcb, DblVecCb ycb)
{
    LOCK;
    POLY(EDBPolygonData_GetPointsInIntendedSense);
    if (!p) return false;
    Ring r = own_ring(p);
    int32_t sense = (int32_t)p->num("Sense");
    if (r.closed && sense != 0) orient(r, sense == 2);
    std::vector<double> xs, ys;
    for (P2 q : entries_of(r)) { xs.push_back(q.x); ys.push_back(q.y); }
    xs.resize(std::max<int32_t>(npts, 0));
    ys.resize(std::max<int32_t>(npts, 0));
    ret_dbls(xcb, xs);
    ret_dbls(ycb, ys);
    return true;
}

// Drops the corners whose straight edges leave a feature smaller than tol (a short edge or a shallow dent).
static Ring defeature(Ring r, double tol)
{
    for (bool changed = true; changed && r.pts.size() > 3;) {
        changed = false;
        size_t n = r.pts.size();
        for (size_t i = 0; i < n && n > 3; ++i) {
            size_t prev = (i + n - 1) % n;
            if (!r.closed && (i == 0 || i == n - 1)) continue;
            if (r.h[prev] != 0 || r.h[i] != 0) continue;
            P2 a = r.pts[prev], b = r.pts[i], c = r.pts[(i + 1) % n];
            double off = dist(a, c) > 0 ? std::fabs(cross(c - a, b - a)) / dist(a, c) : dist(a, b);
            if (off < tol || dist(a, b) < tol) {
                r.pts.erase(r.pts.begin() + i);
                r.h.erase(r.h.begin() + i);
                changed = true;
                break;
            }
        }
    }
    return r;
}

EXPORT void* EDBPolygonData_Defeature(void* h, double tol)
{
    LOCK;
    POLY(EDBPolygonData_Defeature);
    if (!p) return nullptr;
    Shape s = poly_shape(p);
    Obj* out = clone(p, nullptr);
    set_entries(out, entries_of(defeature(s.outer, tol)));
    auto hs = holes_of(out);
    for (size_t i = 0; i < hs.size() && i < s.holes.size(); ++i) set_entries(hs[i], entries_of(defeature(s.holes[i], tol)));
    return out;
}

// Delaunay triangles of the points (Bowyer-Watson), as index triples.
static std::vector<std::array<int, 3>> delaunay(std::vector<P2> pts)
{
    struct Tri { int v[3]; P2 c; double r2; };
    int n = (int)pts.size();
    double llx = DBL_MAX, lly = DBL_MAX, urx = -DBL_MAX, ury = -DBL_MAX;
    for (P2 p : pts) { llx = std::min(llx, p.x); lly = std::min(lly, p.y); urx = std::max(urx, p.x); ury = std::max(ury, p.y); }
    double span = std::max({urx - llx, ury - lly, 1e-9}) * 100;
    P2 mid{(llx + urx) / 2, (lly + ury) / 2};
    pts.push_back(mid + P2{-span, -span});
    pts.push_back(mid + P2{span, -span});
    pts.push_back(mid + P2{0, span});
    auto tri = [&](int a, int b, int c) {
        Tri t{{a, b, c}, {0, 0}, DBL_MAX};
        P2 u = pts[b] - pts[a], w = pts[c] - pts[a];
        double den = 2 * cross(u, w);
        if (den != 0) {
            t.c = pts[a] + P2{(w.y * dot(u, u) - u.y * dot(w, w)) / den, (u.x * dot(w, w) - w.x * dot(u, u)) / den};
            t.r2 = dot(t.c - pts[a], t.c - pts[a]);
        }
        return t;
    };
    std::vector<Tri> tris{tri(n, n + 1, n + 2)};
    for (int i = 0; i < n; ++i) {
        std::map<std::pair<int, int>, int> edges;
        std::vector<Tri> keep;
        for (auto& t : tris) {
            if (dot(pts[i] - t.c, pts[i] - t.c) < t.r2) {
                for (int k = 0; k < 3; ++k) {
                    int a = t.v[k], b = t.v[(k + 1) % 3];
                    edges[{std::min(a, b), std::max(a, b)}]++;
                }
            } else keep.push_back(t);
        }
        if (edges.empty()) continue; // a repeated point
        tris = keep;
        for (auto& [e, count] : edges)
            if (count == 1) tris.push_back(tri(e.first, e.second, i));
    }
    std::vector<std::array<int, 3>> out;
    for (auto& t : tris)
        if (t.v[0] < n && t.v[1] < n && t.v[2] < n && t.r2 < DBL_MAX) out.push_back({t.v[0], t.v[1], t.v[2]});
    return out;
}

EXPORT bool EDBPolygonData_Get2DAlphaShape(const double* xs, const double* ys, int32_t n, double alpha, LongVecCb cb)
{
    LOCK;
    if (alpha <= 0) { error("EDBPolygonData_Get2DAlphaShape: alpha must be positive"); return false; }
    if (n < 3 || !xs || !ys) return false;
    std::vector<P2> pts;
    for (int32_t i = 0; i < n; ++i) pts.push_back({xs[i], ys[i]});
    std::vector<Shape> tris;
    for (auto& t : delaunay(pts)) {
        Shape s;
        for (int k : t) s.outer.add(pts[k]);
        if (std::fabs(ring_signed_area(s.outer)) == 0) continue;
        double a = dist(pts[t[0]], pts[t[1]]), b = dist(pts[t[1]], pts[t[2]]), c = dist(pts[t[2]], pts[t[0]]);
        if (a * b * c / (4 * std::fabs(ring_signed_area(s.outer))) > alpha) continue; // circumradius
        orient(s.outer, true);
        tris.push_back(s);
    }
    ret_objs(cb, make_polys(shapes_bool(OpUnite, tris, {})));
    return true;
}

// ---------------------------------------------------------------- holes

EXPORT void* EDBPolygonData_GetHoleIter(void* h)
{
    LOCK;
    POLY(EDBPolygonData_GetHoleIter);
    if (!p) return nullptr;
    Obj* it = make("HoleIter", nullptr);
    it->items = holes_of(p);
    return it;
}

EXPORT void EDBHoleIter_MoveNext(void* owner, void* itr)
{
    LOCK;
    if (Obj* it = need(itr, "EDBHoleIter_MoveNext", "HoleIter")) it->pos++;
}

// A copy of the current hole: C# owns (and later deletes) what it gets here.
EXPORT void* EDBHoleIter_GetPolygon(void* owner, void* itr)
{
    LOCK;
    Obj* it = need(itr, "EDBHoleIter_GetPolygon", "HoleIter");
    if (!it) return nullptr;
    while (it->pos < it->items.size() && !live(it->items[it->pos])) it->pos++;
    return it->pos < it->items.size() ? clone(it->items[it->pos], nullptr) : nullptr;
}

DELETE_FN(EDBHoleIter_Delete)

// ---------------------------------------------------------------- arcs

EXPORT void EDBArcData_HeightFromStartEndThru(double x0, double y0, double x1, double y1, double xt, double yt, double* h)
{
    LOCK;
    P2 a{x0, y0}, b{x1, y1}, t{xt, yt};
    double L = dist(a, b);
    *h = 0;
    double side = cross(b - a, t - a);
    if (L == 0 || side == 0) return;
    // The centre lies on the chord's bisector, at signed offset s along the left normal.
    P2 n{-(b.y - a.y) / L, (b.x - a.x) / L}, m = 0.5 * (a + b);
    double s = (dot(t - m, t - m) - L * L / 4) / (2 * dot(t - m, n));
    double R = std::sqrt(s * s + L * L / 4);
    *h = side > 0 ? s + R : s - R;
}

EXPORT void EDBArcData_HeightFromStartEndRadiusDirBig(double x0, double y0, double x1, double y1, double radius, int32_t dir, int32_t big, double* h)
{
    LOCK;
    double L = dist({x0, y0}, {x1, y1});
    *h = 0;
    if (std::fabs(radius) < L / 2) {
        error("EDBArcData_HeightFromStartEndRadiusDirBig: the radius is shorter than half the chord");
        return;
    }
    double R = std::fabs(radius), root = std::sqrt(std::max(R * R - L * L / 4, 0.0));
    double sag = big ? R + root : R - root;
    *h = dir == 0 ? -sag : sag; // RotationDirection.CCW = 0 bulges right
}

EXPORT void EDBArcData_HeightFromStartEndCenterDir(double x0, double y0, double x1, double y1, double xc, double yc, int32_t dir, double* h)
{
    LOCK;
    P2 a{x0, y0}, b{x1, y1}, c{xc, yc};
    double L = dist(a, b);
    *h = 0;
    if (L == 0 || dir == 2) return;
    P2 n{-(b.y - a.y) / L, (b.x - a.x) / L};
    double R = (dist(a, c) + dist(b, c)) / 2, t = dot(c - 0.5 * (a + b), n);
    *h = dir == 0 ? t - R : t + R;
}

EXPORT void EDBArcData_GetCenter(double x0, double y0, double x1, double y1, double h, double* cx, double* cy)
{
    LOCK;
    ArcGeo g;
    P2 c = arc_geo({x0, y0}, {x1, y1}, h, g) ? g.c : P2{(x0 + x1) / 2, (y0 + y1) / 2};
    *cx = c.x;
    *cy = c.y;
}

EXPORT void EDBArcData_GetMidPoint(double x0, double y0, double x1, double y1, double h, double* x, double* y)
{
    LOCK;
    P2 a{x0, y0}, b{x1, y1}, m = 0.5 * (a + b);
    double L = dist(a, b);
    if (L > 0) m = m + (h / L) * P2{-(b.y - a.y), b.x - a.x};
    *x = m.x;
    *y = m.y;
}

EXPORT void EDBArcData_GetRadius(double x0, double y0, double x1, double y1, double h, double* rad)
{
    LOCK;
    ArcGeo g;
    *rad = arc_geo({x0, y0}, {x1, y1}, h, g) ? g.R : INFINITY;
}

EXPORT void EDBArcData_GetAngle(double x0, double y0, double x1, double y1, double h, double* ang)
{
    LOCK;
    ArcGeo g;
    *ang = arc_geo({x0, y0}, {x1, y1}, h, g) ? g.sweep : 0;
}

EXPORT void EDBArcData_GetBBox(double x0, double y0, double x1, double y1, double h, double* llx, double* lly, double* urx, double* ury)
{
    LOCK;
    double a = x0, b = y0, c = x0, d = y0;
    arc_bbox({x0, y0}, {x1, y1}, h, a, b, c, d);
    *llx = a; *lly = b; *urx = c; *ury = d;
}

EXPORT void EDBArcData_GetClosestPoints(double ax0, double ay0, double ax1, double ay1, double ah, double bx0, double by0,
                                        double bx1, double by1, double bh, double* ax, double* ay, double* bx, double* by)
{
    LOCK;
    Shape a, b;
    a.outer.closed = b.outer.closed = false;
    a.outer.add({ax0, ay0}, ah);
    a.outer.add({ax1, ay1});
    b.outer.add({bx0, by0}, bh);
    b.outer.add({bx1, by1});
    P2 pa{ax0, ay0}, pb{bx0, by0};
    boundary_closest(a, b, pa, pb);
    *ax = pa.x; *ay = pa.y; *bx = pb.x; *by = pb.y;
}

// ---------------------------------------------------------------- points

EXPORT double EDBGeometryPoint_DistanceFromLine(double x, double y, double x1, double y1, double x2, double y2)
{
    LOCK;
    P2 a{x1, y1}, b{x2, y2}, p{x, y};
    double L = dist(a, b);
    return L > 0 ? std::fabs(cross(b - a, p - a)) / L : dist(a, p);
}

// The foot of the perpendicular from (*x, *y) to the line through the two points.
EXPORT void EDBGeometryPoint_ClosestPointOnLine(double* x, double* y, double x1, double y1, double x2, double y2)
{
    LOCK;
    P2 a{x1, y1}, d = P2{x2, y2} - a, p{*x, *y};
    double L2 = dot(d, d);
    P2 q = L2 > 0 ? a + (dot(p - a, d) / L2) * d : a;
    *x = q.x;
    *y = q.y;
}

EXPORT void EDBGeometryPoint_Rotate(double* x, double* y, double rad, double cx, double cy)
{
    LOCK;
    P2 q = rotate({*x, *y}, rad, {cx, cy});
    *x = q.x;
    *y = q.y;
}

// ---------------------------------------------------------------- tessellations

Obj* tess_make(const std::vector<double>& triangles)
{
    Obj* t = make("TesselationData", nullptr);
    t->v["T"] = triangles;
    return t;
}

// The region cut into horizontal slabs at its vertices; each slab's spans between crossing edges are
// trapezoids, two triangles each (counter-clockwise).
static std::vector<std::array<P2, 3>> triangulate(const Shape& s)
{
    std::vector<std::vector<P2>> rings{flatten(s.outer, kStep)};
    for (auto& h : s.holes) rings.push_back(flatten(h, kStep));
    std::set<double> ys;
    for (auto& r : rings)
        for (P2 p : r) ys.insert(p.y);
    std::vector<std::array<P2, 3>> out;
    for (auto it = ys.begin(); it != ys.end() && std::next(it) != ys.end(); ++it) {
        double y0 = *it, y1 = *std::next(it), ym = (y0 + y1) / 2;
        std::vector<std::array<double, 3>> xs; // x at ym, y0, y1
        for (auto& r : rings)
            for (size_t i = 0; r.size() > 2 && i < r.size(); ++i) {
                P2 a = r[i], b = r[(i + 1) % r.size()];
                if ((a.y > ym) == (b.y > ym)) continue;
                auto at = [&](double y) { return a.x + (y - a.y) * (b.x - a.x) / (b.y - a.y); };
                xs.push_back({at(ym), at(y0), at(y1)});
            }
        std::sort(xs.begin(), xs.end());
        for (size_t k = 0; k + 1 < xs.size(); k += 2) {
            P2 bl{xs[k][1], y0}, br{xs[k + 1][1], y0}, tr{xs[k + 1][2], y1}, tl{xs[k][2], y1};
            if (br.x > bl.x) out.push_back({bl, br, tr});
            if (tr.x > tl.x) out.push_back({bl, tr, tl});
        }
    }
    return out;
}

Obj* tess_prism(const Shape& s, double z0, double z1)
{
    std::vector<double> t;
    auto tri = [&](P2 a, double za, P2 b, double zb, P2 c, double zc) {
        for (double v : {a.x, a.y, za, b.x, b.y, zb, c.x, c.y, zc}) t.push_back(v);
    };
    for (auto& f : triangulate(s)) {
        tri(f[0], z1, f[1], z1, f[2], z1);
        tri(f[0], z0, f[2], z0, f[1], z0);
    }
    std::vector<Ring> rings{s.outer};
    orient(rings[0], true);
    for (auto r : s.holes) { orient(r, false); rings.push_back(r); }
    for (auto& r : rings) {
        std::vector<P2> f = flatten(r, kStep);
        for (size_t i = 0; f.size() > 2 && i < f.size(); ++i) {
            P2 a = f[i], b = f[(i + 1) % f.size()];
            tri(a, z0, b, z0, b, z1);
            tri(a, z0, b, z1, a, z1);
        }
    }
    return tess_make(t);
}

// Moves to the next triangle: the position the caller holds, plus one.
EXPORT int32_t EDBTesselationDataIterator_MoveNext(void* h, int32_t* position)
{
    LOCK;
    Obj* t = need(h, "EDBTesselationDataIterator_MoveNext", "TesselationData");
    if (!t || !position) return 0;
    int32_t count = (int32_t)(t->v["T"].size() / 9);
    *position = std::min(std::max(*position, -1) + 1, count);
    return *position < count;
}

EXPORT int32_t EDBTesselationDataIterator_GetTriangle(void* h, int32_t pos, DblVecCb cb)
{
    LOCK;
    Obj* t = need(h, "EDBTesselationDataIterator_GetTriangle", "TesselationData");
    if (!t) return 0;
    auto& all = t->v["T"];
    if (pos < 0 || (size_t)pos * 9 + 9 > all.size()) return 0;
    ret_dbls(cb, std::vector<double>(all.begin() + pos * 9, all.begin() + pos * 9 + 9));
    return 1;
}

DELETE_FN(EDBTesselationData_Delete)

// ---------------------------------------------------------------- R-trees

#define TREE(fn) Obj* t = need(h, #fn, "RTree")

static Obj* tree_entry(Obj* t, int32_t id)
{
    for (Obj* e : kids(t, "RTreeEntry"))
        if ((int32_t)e->num("Id") == id) return e;
    return nullptr;
}

static Shape entry_shape(Obj* e)
{
    for (Obj* p : kids(e, "PolygonData")) return poly_shape(p);
    return {};
}

static bool entry_bbox(Obj* e, double& a, double& b, double& c, double& d) { return shape_bbox(entry_shape(e), a, b, c, d); }

EXPORT void* EDBRTree_Create(double tol)
{
    LOCK;
    Obj* t = make("RTree", nullptr);
    t->d["Tol"] = tol;
    return t;
}

DELETE_FN(EDBRTree_Delete)

EXPORT void EDBRTree_GetExtent(void* h, double* llx, double* lly, double* urx, double* ury)
{
    LOCK;
    TREE(EDBRTree_GetExtent);
    double x0 = 1, y0 = 1, x1 = 0, y1 = 0;
    bool any = false;
    for (Obj* e : kids(t, "RTreeEntry")) {
        double a, b, c, d;
        if (!entry_bbox(e, a, b, c, d)) continue;
        if (!any) { x0 = a; y0 = b; x1 = c; y1 = d; any = true; continue; }
        x0 = std::min(x0, a); y0 = std::min(y0, b); x1 = std::max(x1, c); y1 = std::max(y1, d);
    }
    *llx = x0; *lly = y0; *urx = x1; *ury = y1;
}

EXPORT void EDBRTree_InsertIntObject(void* h, void* poly, int32_t id)
{
    LOCK;
    TREE(EDBRTree_InsertIntObject);
    Obj* p = need(poly, "EDBRTree_InsertIntObject", "PolygonData");
    if (!t || !p) return;
    Obj* e = make("RTreeEntry", t);
    e->d["Id"] = id;
    e->d["Mark"] = -1;
    clone(p, e);
}

EXPORT bool EDBRTree_DeleteIntObject(void* h, void* poly, int32_t id)
{
    LOCK;
    TREE(EDBRTree_DeleteIntObject);
    Obj* e = t ? tree_entry(t, id) : nullptr;
    if (e) kill(e);
    return e != nullptr;
}

EXPORT bool EDBRTree_Empty(void* h) { LOCK; TREE(EDBRTree_Empty); return t && kids(t, "RTreeEntry").empty(); }

EXPORT void EDBRTree_Search(void* h, void* box, int32_t bb_search, LongVecCb cb)
{
    LOCK;
    TREE(EDBRTree_Search);
    Obj* b = need(box, "EDBRTree_Search", "PolygonData");
    std::vector<int64_t> ids;
    if (t && b) {
        double tol = t->num("Tol"), x0, y0, x1, y1;
        Shape bs = poly_shape(b);
        if (shape_bbox(bs, x0, y0, x1, y1))
            for (Obj* e : kids(t, "RTreeEntry")) {
                double a, bb, c, d;
                if (!entry_bbox(e, a, bb, c, d) || a > x1 + tol || c < x0 - tol || bb > y1 + tol || d < y0 - tol) continue;
                if (bb_search || shape_distance(entry_shape(e), bs) <= tol) ids.push_back((int64_t)e->num("Id"));
            }
    }
    ret_longs(cb, ids);
}

EXPORT void EDBRTree_NearestNeighbor(void* h, void* poly, int32_t id, int32_t* nearest, double* x1, double* y1, double* x2, double* y2)
{
    LOCK;
    TREE(EDBRTree_NearestNeighbor);
    *nearest = -1;
    Obj* self = t ? tree_entry(t, id) : nullptr;
    if (!self) return;
    Shape s = entry_shape(self);
    double best = DBL_MAX;
    for (Obj* e : kids(t, "RTreeEntry")) {
        P2 a, b;
        if (e == self || !closest_points(s, entry_shape(e), a, b) || dist(a, b) >= best) continue;
        best = dist(a, b);
        *nearest = (int32_t)e->num("Id");
        *x1 = a.x; *y1 = a.y; *x2 = b.x; *y2 = b.y;
    }
}

static bool touching(Obj* t, Obj* a, Obj* b)
{
    double tol = t->num("Tol"), a0, a1, a2, a3, b0, b1, b2, b3;
    if (!entry_bbox(a, a0, a1, a2, a3) || !entry_bbox(b, b0, b1, b2, b3)) return false;
    if (b0 > a2 + tol || b2 < a0 - tol || b1 > a3 + tol || b3 < a1 - tol) return false;
    return shape_distance(entry_shape(a), entry_shape(b)) <= tol;
}
static bool visited(Obj* t, Obj* e) { return e->num("Mark") == t->num("Visit"); }

// Touching (depth 1) or connected (all depths) objects of the entry id that are not yet visited.
static bool reach(void* h, int32_t id, int32_t increment, LongVecCb cb, bool connected, const char* fn)
{
    Obj* t = need(h, fn, "RTree");
    Obj* self = t ? tree_entry(t, id) : nullptr;
    if (!self) {
        if (t) error(std::string(fn) + ": no object " + std::to_string(id) + " in the tree");
        return false;
    }
    if (increment) t->d["Visit"] = t->num("Visit") + 1;
    self->d["Mark"] = t->num("Visit");
    std::vector<Obj*> found, todo{self};
    while (!todo.empty()) {
        Obj* cur = todo.back();
        todo.pop_back();
        for (Obj* e : kids(t, "RTreeEntry")) {
            if (visited(t, e) || !touching(t, cur, e)) continue;
            e->d["Mark"] = t->num("Visit");
            found.push_back(e);
            if (connected) todo.push_back(e);
        }
    }
    std::vector<int64_t> ids;
    for (Obj* e : found) ids.push_back((int64_t)e->num("Id"));
    ret_longs(cb, ids);
    return true;
}

EXPORT bool EDBRTree_TouchingGeometry(void* h, void* poly, int32_t id, int32_t inc, LongVecCb cb) { LOCK; return reach(h, id, inc, cb, false, "EDBRTree_TouchingGeometry"); }
EXPORT bool EDBRTree_ConnectedGeometry(void* h, void* poly, int32_t id, int32_t inc, LongVecCb cb) { LOCK; return reach(h, id, inc, cb, true, "EDBRTree_ConnectedGeometry"); }

EXPORT void EDBRTree_GetConnectedGeometrySets(void* h, LongVecCb idsCb, LongVecCb sizesCb)
{
    LOCK;
    QUIET;
    TREE(EDBRTree_GetConnectedGeometrySets);
    std::vector<int64_t> ids, sizes;
    std::vector<Obj*> all = t ? kids(t, "RTreeEntry") : std::vector<Obj*>{};
    std::vector<bool> done(all.size());
    for (size_t i = 0; i < all.size(); ++i) {
        if (done[i]) continue;
        std::vector<size_t> group{i};
        done[i] = true;
        for (size_t k = 0; k < group.size(); ++k)
            for (size_t j = 0; j < all.size(); ++j)
                if (!done[j] && touching(t, all[group[k]], all[j])) { done[j] = true; group.push_back(j); }
        for (size_t g : group) ids.push_back((int64_t)all[g]->num("Id"));
        sizes.push_back((int64_t)group.size());
    }
    ret_longs(idsCb, ids);
    ret_longs(sizesCb, sizes);
}

EXPORT void EDBRTree_IncrementVisit(void* h) { LOCK; TREE(EDBRTree_IncrementVisit); if (t) t->d["Visit"] = t->num("Visit") + 1; }
EXPORT int32_t EDBRTree_GetVisit(void* h) { LOCK; TREE(EDBRTree_GetVisit); return t ? (int32_t)t->num("Visit") : 0; }

EXPORT bool EDBRTree_IsVisited(void* h, void* poly, int32_t id)
{
    LOCK;
    TREE(EDBRTree_IsVisited);
    Obj* e = t ? tree_entry(t, id) : nullptr;
    return e && visited(t, e);
}

EXPORT void EDBRTree_Visit(void* h, void* poly, int32_t id)
{
    LOCK;
    TREE(EDBRTree_Visit);
    if (Obj* e = t ? tree_entry(t, id) : nullptr) e->d["Mark"] = t->num("Visit");
}

// ---------------------------------------------------------------- 2D transforms

static const char* kParts[] = {"Scale", "Rotation", "XOffset", "YOffset"};

Xform2 xform_of(Obj* t)
{
    Xform2 x;
    if (!t) return x;
    double* parts[] = {&x.scale, &x.rot, &x.dx, &x.dy};
    for (int i = 0; i < 4; ++i)
        if (!t->str(kParts[i]).empty()) *parts[i] = eval_or_zero(t->str(kParts[i]), server_of(t));
    x.mirror = t->num("Mirror") != 0;
    return x;
}

Obj* xform_make(const Xform2& x)
{
    Obj* t = make("Transform", nullptr);
    double parts[] = {x.scale, x.rot, x.dx, x.dy};
    for (int i = 0; i < 4; ++i) t->s[kParts[i]] = fmt(parts[i]);
    t->d["Mirror"] = x.mirror;
    return t;
}

EXPORT void* EDBTransform_CreateIdentity() { LOCK; return xform_make({}); }
DELETE_FN(EDBTransform_Delete)

static void set_part(Obj* t, const char* part, void* value)
{
    set_value(t, part, value);
    if (Obj* srv = value_server(value)) t->r["Server"] = srv;
}

EXPORT void* EDBTransform_Create(void* scale, void* rotation, int32_t mirror, void* xOffset, void* yOffset)
{
    LOCK;
    Obj* t = xform_make({});
    void* values[] = {scale, rotation, xOffset, yOffset};
    for (int i = 0; i < 4; ++i)
        if (live(values[i])) set_part(t, kParts[i], values[i]);
    t->d["Mirror"] = mirror != 0;
    return t;
}

#define XFORM_VALUE(part)                                                                                          \
    EXPORT void* EDBTransform_Get##part##Value(void* h)                                                            \
    {                                                                                                              \
        LOCK;                                                                                                      \
        Obj* t = need(h, "EDBTransform_Get" #part "Value", "Transform");                                            \
        return t ? new_value(t->str(#part), server_of(t)) : nullptr;                                               \
    }                                                                                                              \
    EXPORT int32_t EDBTransform_Set##part##Value(void* h, void* v)                                                 \
    {                                                                                                              \
        LOCK;                                                                                                      \
        Obj* t = need(h, "EDBTransform_Set" #part "Value", "Transform");                                            \
        if (!t || !need(v, "EDBTransform_Set" #part "Value", "Value")) return 0;                                   \
        set_part(t, #part, v);                                                                                     \
        return 1;                                                                                                  \
    }
XFORM_VALUE(Scale)
XFORM_VALUE(Rotation)
XFORM_VALUE(XOffset)
XFORM_VALUE(YOffset)

GET_NUM(EDBTransform_GetMirror, int32_t, "Transform", "Mirror")
EXPORT int32_t EDBTransform_SetMirror(void* h, int32_t mirror)
{
    LOCK;
    Obj* t = need(h, "EDBTransform_SetMirror", "Transform");
    if (!t) return 0;
    t->d["Mirror"] = mirror != 0;
    return 1;
}

// a, then b.
EXPORT void* EDBTransform_Plus(void* ha, void* hb)
{
    LOCK;
    Obj* ta = need(ha, "EDBTransform_Plus", "Transform");
    Obj* tb = need(hb, "EDBTransform_Plus", "Transform");
    if (!ta || !tb) return nullptr;
    Xform2 a = xform_of(ta), b = xform_of(tb), c;
    c.scale = a.scale * b.scale;
    c.mirror = a.mirror != b.mirror;
    c.rot = b.mirror ? b.rot - a.rot : b.rot + a.rot;
    P2 o = b.apply({a.dx, a.dy});
    c.dx = o.x;
    c.dy = o.y;
    return xform_make(c);
}

EXPORT int32_t EDBTransform_IsIdentity(void* h)
{
    LOCK;
    Obj* t = need(h, "EDBTransform_IsIdentity", "Transform");
    if (!t) return 0;
    Xform2 x = xform_of(t);
    double turn = std::remainder(x.rot, 2 * M_PI);
    return x.scale == 1 && std::fabs(turn) < 1e-12 && !x.mirror && x.dx == 0 && x.dy == 0;
}

EXPORT void EDBTransform_Point(void* h, double X, double Y, double* x, double* y)
{
    LOCK;
    Obj* t = need(h, "EDBTransform_Point", "Transform");
    P2 q = t ? xform_of(t).apply({X, Y}) : P2{X, Y};
    *x = q.x;
    *y = q.y;
}

EXPORT void* EDBTransform_Polygon(void* h, void* poly)
{
    LOCK;
    Obj* t = need(h, "EDBTransform_Polygon", "Transform");
    Obj* p = need(poly, "EDBTransform_Polygon", "PolygonData");
    if (!t || !p) return nullptr;
    Shape s = poly_shape(p);
    shape_transform(s, xform_of(t));
    Obj* out = clone(p, nullptr);
    store_shape(out, s);
    return out;
}

// ---------------------------------------------------------------- 3D transforms

using M4 = std::array<double, 16>;

static M4 identity4() { return {1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1}; }

static M4 mul(const M4& a, const M4& b)
{
    M4 c{};
    for (int r = 0; r < 4; ++r)
        for (int k = 0; k < 4; ++k)
            for (int j = 0; j < 4; ++j) c[r * 4 + j] += a[r * 4 + k] * b[k * 4 + j];
    return c;
}

static M4 mat(Obj* t)
{
    auto& m = t->v["M"];
    M4 a = identity4();
    if (m.size() == 16) std::copy(m.begin(), m.end(), a.begin());
    return a;
}

static void put(Obj* t, const M4& a) { t->v["M"].assign(a.begin(), a.end()); }

Obj* xform3d_make(const double m[16])
{
    Obj* t = make("Transform3D", nullptr);
    t->v["M"].assign(m, m + 16);
    return t;
}

static Obj* make3(const M4& m) { return xform3d_make(m.data()); }

bool xform3d_matrix(Obj* t, double m[16])
{
    if (!live(t) || t->kind != "Transform3D") return false;
    M4 a = mat(t);
    std::copy(a.begin(), a.end(), m);
    return true;
}

// Rotation by ang about the unit axis (right-handed).
static M4 axis_angle(double x, double y, double z, double ang)
{
    double L = std::sqrt(x * x + y * y + z * z);
    if (L == 0) return identity4();
    x /= L; y /= L; z /= L;
    double c = std::cos(ang), s = std::sin(ang), k = 1 - c;
    return {c + x * x * k, x * y * k - z * s, x * z * k + y * s, 0,
            y * x * k + z * s, c + y * y * k, y * z * k - x * s, 0,
            z * x * k - y * s, z * y * k + x * s, c + z * z * k, 0,
            0, 0, 0, 1};
}

#define T3(fn) Obj* t = need(h, #fn, "Transform3D")

EXPORT void* EDBTransform3D_CreateIdentity() { LOCK; return make3(identity4()); }
DELETE_FN(EDBTransform3D_Delete)

EXPORT void* EDBTransform3D_CreateCopy(void* h)
{
    LOCK;
    T3(EDBTransform3D_CreateCopy);
    return t ? make3(mat(t)) : nullptr;
}

EXPORT void* EDBTransform3D_CreateOffset(double x, double y, double z)
{
    LOCK;
    M4 m = identity4();
    m[3] = x; m[7] = y; m[11] = z;
    return make3(m);
}

EXPORT void* EDBTransform3D_CreateCenterScale(double cx, double cy, double cz, double s)
{
    LOCK;
    M4 m = identity4();
    m[0] = m[5] = m[10] = s;
    m[3] = cx * (1 - s); m[7] = cy * (1 - s); m[11] = cz * (1 - s);
    return make3(m);
}

// Rz(zangle) * Ry(yangle) * Rx(xangle)
EXPORT void* EDBTransform3D_CreateRotationFromAngle(double zangle, double yangle, double xangle)
{
    LOCK;
    return make3(mul(axis_angle(0, 0, 1, zangle), mul(axis_angle(0, 1, 0, yangle), axis_angle(1, 0, 0, xangle))));
}

// The axes are the images of x, y and z: the columns of the rotation.
EXPORT void* EDBTransform3D_CreateRotationFromAxis(double xx, double xy, double xz, double yx, double yy, double yz, double zx, double zy, double zz)
{
    LOCK;
    return make3({xx, yx, zx, 0, xy, yy, zy, 0, xz, yz, zz, 0, 0, 0, 0, 1});
}

EXPORT void* EDBTransform3D_CreateRotationFromAxisAndAngle(double x, double y, double z, double ang)
{
    LOCK;
    return make3(axis_angle(x, y, z, ang));
}

// The rotation that turns the direction fr into the direction to.
EXPORT void* EDBTransform3D_CreateRotationFromToAxis(double frx, double fry, double frz, double tox, double toy, double toz)
{
    LOCK;
    double lf = std::sqrt(frx * frx + fry * fry + frz * frz), lt = std::sqrt(tox * tox + toy * toy + toz * toz);
    if (lf == 0 || lt == 0) return make3(identity4());
    double ax = fry * toz - frz * toy, ay = frz * tox - frx * toz, az = frx * toy - fry * tox;
    double s = std::sqrt(ax * ax + ay * ay + az * az), c = (frx * tox + fry * toy + frz * toz);
    if (s <= 1e-15 * lf * lt) {
        if (c > 0) return make3(identity4());
        // Opposite: half a turn about any axis perpendicular to fr.
        double px = std::fabs(frx) < std::fabs(fry) ? 1 : 0, py = 1 - px;
        return make3(axis_angle(fry * 0 - frz * py, frz * px - frx * 0, frx * py - fry * px, M_PI));
    }
    return make3(axis_angle(ax, ay, az, std::atan2(s, c)));
}

EXPORT void* EDBTransform3D_CreateTransform2D(double scaling, double angle, int32_t mirror, double xoff, double yoff, double zoff)
{
    LOCK;
    M4 m = mul(axis_angle(0, 0, 1, angle), M4{mirror ? -scaling : scaling, 0, 0, 0, 0, scaling, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1});
    m[3] = xoff; m[7] = yoff; m[11] = zoff;
    return make3(m);
}

// a, then b.
EXPORT void* EDBTransform3D_OperatorPlus(void* a, void* b)
{
    LOCK;
    Obj* ta = need(a, "EDBTransform3D_OperatorPlus", "Transform3D");
    Obj* tb = need(b, "EDBTransform3D_OperatorPlus", "Transform3D");
    return ta && tb ? make3(mul(mat(tb), mat(ta))) : nullptr;
}

EXPORT void EDBTransform3D_TransFormPoint(void* h, double x, double y, double z, double* tx, double* ty, double* tz)
{
    LOCK;
    T3(EDBTransform3D_TransFormPoint);
    M4 m = t ? mat(t) : identity4();
    *tx = m[0] * x + m[1] * y + m[2] * z + m[3];
    *ty = m[4] * x + m[5] * y + m[6] * z + m[7];
    *tz = m[8] * x + m[9] * y + m[10] * z + m[11];
}

// The angles of Rz(z) * Ry(y) * Rx(x) that give the rotation (scaling taken out).
EXPORT void GetZYXRotation(void* h, double* x, double* y, double* z)
{
    LOCK;
    Obj* t = need(h, "GetZYXRotation", "Transform3D");
    *x = *y = *z = 0;
    if (!t) return;
    M4 m = mat(t);
    for (int c = 0; c < 3; ++c) {
        double L = std::sqrt(m[c] * m[c] + m[4 + c] * m[4 + c] + m[8 + c] * m[8 + c]);
        if (L > 0)
            for (int r = 0; r < 3; ++r) m[r * 4 + c] /= L;
    }
    *y = std::asin(std::clamp(-m[8], -1.0, 1.0));
    if (std::fabs(m[8]) < 1 - 1e-12) {
        *z = std::atan2(m[4], m[0]);
        *x = std::atan2(m[9], m[10]);
    } else {
        *z = std::atan2(-m[1], m[5]);
    }
}

EXPORT void EDBTransform3D_GetAxis(void* h, double* xx, double* xy, double* xz, double* yx, double* yy, double* yz, double* zx, double* zy, double* zz)
{
    LOCK;
    T3(EDBTransform3D_GetAxis);
    M4 m = t ? mat(t) : identity4();
    *xx = m[0]; *xy = m[4]; *xz = m[8];
    *yx = m[1]; *yy = m[5]; *yz = m[9];
    *zx = m[2]; *zy = m[6]; *zz = m[10];
}

EXPORT void EDBTransform3D_Transpose(void* h)
{
    LOCK;
    T3(EDBTransform3D_Transpose);
    if (!t) return;
    M4 m = mat(t);
    std::swap(m[1], m[4]);
    std::swap(m[2], m[8]);
    std::swap(m[6], m[9]);
    put(t, m);
}

EXPORT bool EDBTransform3D_Invert(void* h)
{
    LOCK;
    T3(EDBTransform3D_Invert);
    if (!t) return false;
    M4 m = mat(t);
    double a = m[0], b = m[1], c = m[2], d = m[4], e = m[5], f = m[6], g = m[8], k = m[9], l = m[10];
    double A = e * l - f * k, B = -(d * l - f * g), C = d * k - e * g;
    double det = a * A + b * B + c * C;
    if (std::fabs(det) < 1e-300) return false; // singular: left as it is
    M4 inv = identity4();
    double r[9] = {A, -(b * l - c * k), b * f - c * e, B, a * l - c * g, -(a * f - c * d), C, -(a * k - b * g), a * e - b * d};
    for (int i = 0; i < 3; ++i)
        for (int j = 0; j < 3; ++j) inv[i * 4 + j] = r[i * 3 + j] / det;
    for (int i = 0; i < 3; ++i) inv[i * 4 + 3] = -(inv[i * 4] * m[3] + inv[i * 4 + 1] * m[7] + inv[i * 4 + 2] * m[11]);
    put(t, inv);
    return true;
}

static bool same(const M4& a, const M4& b, bool rotation_only, double eps)
{
    for (int r = 0; r < 4; ++r)
        for (int c = 0; c < 4; ++c) {
            if (rotation_only && (r == 3 || c == 3)) continue;
            if (std::fabs(a[r * 4 + c] - b[r * 4 + c]) > eps) return false;
        }
    return true;
}

EXPORT bool EDBTransform3D_IsIdentity(void* h, int32_t rotation, double eps)
{
    LOCK;
    T3(EDBTransform3D_IsIdentity);
    return t && same(mat(t), identity4(), rotation != 0, eps);
}

EXPORT bool EDBTransform3D_IsEqual(void* h, void* o, int32_t rotation, double eps)
{
    LOCK;
    T3(EDBTransform3D_IsEqual);
    Obj* other = need(o, "EDBTransform3D_IsEqual", "Transform3D");
    return t && other && same(mat(t), mat(other), rotation != 0, eps);
}

EXPORT void EDBTransform3D_GetScaling(void* h, double* x, double* y, double* z)
{
    LOCK;
    T3(EDBTransform3D_GetScaling);
    M4 m = t ? mat(t) : identity4();
    double* out[] = {x, y, z};
    for (int c = 0; c < 3; ++c) *out[c] = std::sqrt(m[c] * m[c] + m[4 + c] * m[4 + c] + m[8 + c] * m[8 + c]);
}

EXPORT void EDBTransform3D_GetShift(void* h, double* x, double* y, double* z)
{
    LOCK;
    T3(EDBTransform3D_GetShift);
    M4 m = t ? mat(t) : identity4();
    *x = m[3]; *y = m[7]; *z = m[11];
}

EXPORT void EDBTransform3D_SetMatrix(void* h, const double* a)
{
    LOCK;
    T3(EDBTransform3D_SetMatrix);
    if (t && a) t->v["M"].assign(a, a + 16);
}

EXPORT void EDBTransform3D_GetMatrix(void* h, DblVecCb cb)
{
    LOCK;
    T3(EDBTransform3D_GetMatrix);
    M4 m = t ? mat(t) : identity4();
    ret_dbls(cb, std::vector<double>(m.begin(), m.end()));
}
