// Stands in for the XNA model content processors (the default ModelProcessor and the SkinnedModel-style
// processor that put BDESkinningData in the actors' Model.Tag): no content pipeline here processes models,
// so this tool writes blank placeholder Model XNBs made of flat-coloured boxes.
// Usage: dotnet ModelWriter.dll <outDir>  ->  <outDir>/Content/<model>.xnb, <outDir>/GardaVo2Content/Effects/{sphere,cone}.xnb
// Each game model has one mesh part whose effect is an EffectMaterial: an external reference to "ModelEffect"
// (Content/ModelEffect.xnb) plus DiffuseColor, so models are told apart. The light volumes carry no effect.
// Shapes are laid out upright (Y up, before scale) to fill the collision boxes the game code gives, then turned
// back by the pawn's initial rotation, assumed to be Matrix.CreateFromYawPitchRoll(InitialYaw, InitialPitch, InitialRoll).
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

static class Program
{
    class Mesh
    {
        public List<Vector3> P = new List<Vector3>(), N = new List<Vector3>();
        public List<Vector2> T = new List<Vector2>();
        public List<int> B = new List<int>();
        public List<ushort> I = new List<ushort>();
    }

    const string R = "Microsoft.Xna.Framework.Content.", MG = ", MonoGame.Framework";

    // Type readers, numbered from 1 in the order written.
    static readonly string[] Readers =
    {
        R + "ModelReader" + MG, R + "StringReader" + MG, R + "VertexBufferReader" + MG, R + "VertexDeclarationReader" + MG,
        R + "IndexBufferReader" + MG, R + "EffectMaterialReader" + MG,
        R + "DictionaryReader`2[[System.String, mscorlib],[System.Object, mscorlib]]" + MG, R + "Vector3Reader" + MG,
        R + "ReflectiveReader`1[[GardaVo.BDESkinningData, GardaVo]]" + MG,
        R + "DictionaryReader`2[[System.String, mscorlib],[GardaVo.BDEAnimationClip, GardaVo]]" + MG,
        R + "ReflectiveReader`1[[GardaVo.BDEAnimationClip, GardaVo]]" + MG,
        R + "ListReader`1[[GardaVo.BDEKeyframe, GardaVo]]" + MG, R + "ReflectiveReader`1[[GardaVo.BDEKeyframe, GardaVo]]" + MG,
        R + "ListReader`1[[Microsoft.Xna.Framework.Matrix" + MG + "]]" + MG, R + "ListReader`1[[System.Int32, mscorlib]]" + MG,
        R + "MatrixReader" + MG, R + "Int32Reader" + MG, R + "TimeSpanReader" + MG,
    };
    const int ModelR = 1, StringR = 2, VertexR = 3, IndexR = 5, MaterialR = 6, DictR = 7, Vector3R = 8, SkinR = 9,
        ClipDictR = 10, ClipR = 11, KeyListR = 12, KeyR = 13, MatrixListR = 14, IntListR = 15, StaticReaders = 8;

    // Character skeleton, upright and 20 units tall, facing +Z: 0 root, 1 hips, 2 head, 3/4 left/right arm, 5/6 left/right leg.
    static readonly int[] Parents = { -1, 0, 1, 1, 1, 0, 0 };
    static readonly Vector3[] Joints =
    {
        Vector3.Zero, new Vector3(0, 10, 0), new Vector3(0, 17, 0), new Vector3(3.5f, 16.5f, 0), new Vector3(-3.5f, 16.5f, 0),
        new Vector3(1.6f, 10, 0), new Vector3(-1.6f, 10, 0),
    };

    // Boxes as bone, min, max.
    static readonly float[] Body =
    {
        1, -3, 10, -1.5f, 3, 17, 1.5f,   2, -1.5f, 17, -1.5f, 1.5f, 20, 1.5f,   2, -.4f, 18, 1.5f, .4f, 18.8f, 2.3f,
        3, 3, 10.5f, -1, 4.5f, 17, 1,    4, -4.5f, 10.5f, -1, -3, 17, 1,
        5, .4f, 0, -1.2f, 2.8f, 10, 1.2f,   6, -2.8f, 0, -1.2f, -.4f, 10, 1.2f,
    };

    // Clips: per channel bone, axis (0 X, 1 Y, 2 Z), base and amplitude in degrees, phase in cycles. Each clip has a
    // bone-local keyframe for every bone at each of Samples even steps in [0, Duration), sorted by time.
    static readonly (string Name, float Seconds, float[] Channels)[] Clips =
    {
        ("BasicWalk", 1f, new float[] { 5, 0, 0, 30, 0,   6, 0, 0, 30, .5f,   3, 0, 0, 25, .5f,   4, 0, 0, 25, 0 }),
        ("Action", 2f, new float[] { 1, 2, 0, 3, 0,   2, 1, 0, 12, .25f,   3, 2, 5, 5, 0,   4, 2, -5, 5, 0 }),
        ("LeftStep", .5f, new float[] { 5, 2, 10, 10, 0,   1, 2, 0, 4, 0 }),
        ("Attack", .6f, new float[] { 4, 0, -60, 45, 0,   3, 0, -60, 45, .5f,   1, 0, 8, 6, 0 }),
        ("Attacked", .5f, new float[] { 1, 0, -10, 10, 0,   2, 0, 0, 15, 0 }),
        ("Drinking", 1.5f, new float[] { 4, 0, -130, 15, 0,   2, 0, -15, 10, 0 }),
    };
    const int Samples = 12;

    static int Main(string[] args)
    {
        string content = Path.Combine(args[0], "Content"), effects = Path.Combine(args[0], "GardaVo2Content", "Effects");
        Directory.CreateDirectory(content);
        Directory.CreateDirectory(effects);

        // Characters are Z up in the file (InitialPitch -90); 20 units tall upright, 18 after the 0.9 scale.
        Model(content, "oldHobo", 0, -90, 0, new Vector3(.55f, .4f, .25f), Body, true);
        Model(content, "enemy", 0, -90, 0, new Vector3(.6f, .15f, .12f), Body, true);
        // Bullet: 1000 long along the flight axis (Z), 3 units after the 0.003 scale.
        Model(content, "bullet", 0, 90, 0, new Vector3(1, .85f, .2f), new float[] { -50, -50, -500, 50, 50, 500 });
        // Weapons point along +Z (pistol, machine gun) or +X (shotgun, flamethrower: YawOffset -1.5).
        Model(content, "springfield", 180, -90, 90, new Vector3(.3f, .3f, .32f), new float[] { -1, 1, 0, 1, 3, 25,   -1, -7, 0, 1, 1, 5 });
        Model(content, "shotgun", 0, 0, 0, new Vector3(.4f, .25f, .15f), new float[] { -300, 0, -8, 500, 40, 8,   -300, -50, -8, -100, 0, 8 });
        Model(content, "machinegun", 360, -270, 90, new Vector3(.2f, .2f, .22f),
            new float[] { -40, 0, -300, 40, 80, 400,   -30, -80, -300, 30, 0, -150,   -60, -120, 0, 60, 0, 100 });
        Model(content, "flamethrower-nozzle", 0, 90, 0, new Vector3(.5f, .5f, .45f), new float[] { 0, -.4f, -.4f, 6, .4f, .4f,   0, -2, -.3f, 1, 0, .3f });
        Model(content, "flamebackpack", 0, 90, 0, new Vector3(.6f, .1f, .1f), new float[] { -2.5f, 0, -3, 2.5f, 8, 0 });
        // Pickups stand on Y 0.
        Model(content, "pistoldrop", 0, 0, 0, new Vector3(.3f, .45f, .2f), new float[] { -2, 0, -1.5f, 2, 3, 1.5f });
        Model(content, "shotgundrop", 0, 0, 0, new Vector3(.7f, .2f, .1f), new float[] { -5, 0, -4, 5, 7, 4 });
        Model(content, "flamedrop", 0, 0, 0, new Vector3(.8f, .4f, .1f), new float[] { -4, 0, -4, 4, 15, 4,   -1.5f, 15, -1.5f, 1.5f, 18, 1.5f });
        Model(content, "sanityjuice", 0, 0, 0, new Vector3(.2f, .6f, .25f), new float[] { -1, 0, -1, 1, 4, 1,   -.4f, 4, -.4f, .4f, 6, .4f });
        // Scenery fills the collision boxes of Ground1, Building1, House, IndustrialBuilding, Bench, StreetLight1.
        Model(content, "groundPlane", 0, 0, 0, new Vector3(.35f, .37f, .33f), new float[] { -450, -2, -450, 450, 0, 450 });
        Model(content, "Building1", 0, 0, 0, new Vector3(.55f, .5f, .45f), new float[] { -500, 0, -500, 500, 900, 500 });
        Model(content, "House", 0, 90, 0, new Vector3(.6f, .35f, .25f), new float[] { -125, 0, -125, 125, 150, 125,   -100, 150, -100, 100, 225, 100 });
        Model(content, "industrialbuilding", 0, 180, 0, new Vector3(.45f, .45f, .5f),
            new float[] { -250, 0, -150, 250, 300, 350,   150, 300, 200, 210, 450, 260 });
        Model(content, "bench", 0, -90, 0, new Vector3(.45f, .3f, .15f),
            new float[] { -8, 1.8f, -3, 8, 2.4f, 3,   -7.5f, 0, -2.5f, -6.5f, 1.8f, 2.5f,   6.5f, 0, -2.5f, 7.5f, 1.8f, 2.5f });
        Model(content, "lightpole", 0, 0, 0, new Vector3(.15f, .15f, .17f),
            new float[] { -720, -700, -50, -620, 1300, 50,   -620, 1220, -40, -350, 1280, 40 });
        Model(content, "Box", 0, 0, 0, new Vector3(.5f, .4f, .25f), new float[] { -5, 0, -5, 5, 10, 5 });

        // Light volumes: unit-radius sphere and a cone with its apex at the origin, opening down -Y to a unit-radius base.
        var ring = new List<Vector2>();
        for (int i = 0; i <= 12; i++)
            ring.Add(new Vector2(MathF.Sin(i * MathF.PI / 12), MathF.Cos(i * MathF.PI / 12)));
        Write(Path.Combine(effects, "sphere.xnb"), Lathe(ring, Vector3.Zero), null, null);
        Write(Path.Combine(effects, "cone.xnb"), Lathe(new List<Vector2> { Vector2.Zero, new Vector2(1, -1), new Vector2(0, -1) },
            new Vector3(0, -.5f, 0)), null, null);
        return 0;
    }

    static Matrix Turn(float yaw, float pitch, float roll)
    {
        return Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(yaw), MathHelper.ToRadians(pitch), MathHelper.ToRadians(roll));
    }

    /// <summary>
    /// Boxes given upright (min, max; skinned: bone, min, max), turned into model space by the inverse initial rotation.
    /// </summary>
    static void Model(string dir, string name, float yaw, float pitch, float roll, Vector3 color, float[] boxes, bool skinned = false)
    {
        Matrix turn = Turn(yaw, pitch, roll), back = Matrix.Transpose(turn);
        int stride = skinned ? 7 : 6;
        var m = new Mesh();
        for (int b = 0; b < boxes.Length; b += stride)
        {
            int o = b + stride - 6;
            Vector3 min = new Vector3(boxes[o], boxes[o + 1], boxes[o + 2]), max = new Vector3(boxes[o + 3], boxes[o + 4], boxes[o + 5]);
            Vector3 c = (min + max) / 2, h = (max - min) / 2;
            for (int f = 0; f < 6; f++)
            {
                // Face normal n with in-plane axes u and v = n x u; indices below make the faces clockwise from outside.
                Vector3 n = new Vector3(f / 2 == 0 ? 1 : 0, f / 2 == 1 ? 1 : 0, f / 2 == 2 ? 1 : 0) * (f % 2 == 0 ? 1 : -1);
                Vector3 u = new Vector3(n.Z, n.X, n.Y), v = Vector3.Cross(n, u);
                int start = m.P.Count;
                for (int k = 0; k < 4; k++)
                {
                    float s = k == 1 || k == 2 ? 1 : -1, t = k >= 2 ? 1 : -1;
                    m.P.Add(Vector3.Transform(c + (n + s * u + t * v) * h, back));
                    m.N.Add(Vector3.TransformNormal(n, back));
                    m.T.Add(new Vector2((s + 1) / 2, (1 - t) / 2));
                    m.B.Add(skinned ? (int)boxes[b] : 0);
                }
                foreach (int k in new[] { 0, 2, 1, 0, 3, 2 })
                    m.I.Add((ushort)(start + k));
            }
        }
        Write(Path.Combine(dir, name + ".xnb"), m, color, skinned ? turn : (Matrix?)null);
    }

    /// <summary>
    /// Revolves a profile of (radius, height) points, top to bottom, around Y; normals point away from centre.
    /// </summary>
    static Mesh Lathe(List<Vector2> profile, Vector3 centre)
    {
        const int slices = 16;
        var m = new Mesh();
        for (int i = 0; i < profile.Count; i++)
            for (int j = 0; j <= slices; j++)
            {
                float a = j * MathHelper.TwoPi / slices;
                Vector3 p = new Vector3(profile[i].X * MathF.Cos(a), profile[i].Y, profile[i].X * MathF.Sin(a));
                m.P.Add(p);
                m.N.Add(Vector3.Normalize(p - centre));
                m.T.Add(new Vector2((float)j / slices, (float)i / (profile.Count - 1)));
                m.B.Add(0);
            }
        for (int i = 0; i < profile.Count - 1; i++)
            for (int j = 0; j < slices; j++)
            {
                int a = i * (slices + 1) + j, b = a + 1, d = a + slices + 1, c = d + 1;
                foreach (int k in new[] { a, c, b, a, d, c })
                    m.I.Add((ushort)k);
            }
        return m;
    }

    /// <summary>
    /// Writes an uncompressed DesktopGL Model XNB: one root bone, one mesh with one part, shared vertex buffer,
    /// index buffer and (if color is given) EffectMaterial; skin (the design-to-model turn) adds skinning data in Tag.
    /// </summary>
    static void Write(string path, Mesh m, Vector3? color, Matrix? skin)
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        int readers = skin != null ? Readers.Length : StaticReaders;
        w.Write7BitEncodedInt(readers);
        for (int i = 0; i < readers; i++)
        {
            w.Write(Readers[i]);
            w.Write(0);
        }
        w.Write7BitEncodedInt(color != null ? 3 : 2);

        Vector3 min = new Vector3(float.MaxValue), max = new Vector3(float.MinValue);
        foreach (Vector3 p in m.P)
        {
            min = Vector3.Min(min, p);
            max = Vector3.Max(max, p);
        }
        w.Write7BitEncodedInt(ModelR);
        w.Write(1u);
        w.Write7BitEncodedInt(StringR);
        w.Write("Root");
        WriteMatrix(w, Matrix.Identity);
        w.Write((byte)0);                       // no parent
        w.Write(0u);                            // no children
        w.Write(1);                             // meshes
        w.Write7BitEncodedInt(StringR);
        w.Write(Path.GetFileNameWithoutExtension(path));
        w.Write((byte)1);                       // parent bone: Root
        float radius = 0;
        foreach (Vector3 p in m.P)
            radius = Math.Max(radius, Vector3.Distance(p, (min + max) / 2));
        WriteVector(w, (min + max) / 2);
        w.Write(radius);
        w.Write7BitEncodedInt(0);               // mesh tag
        w.Write(1);                             // parts
        w.Write(0);
        w.Write(m.P.Count);
        w.Write(0);
        w.Write(m.I.Count / 3);
        w.Write7BitEncodedInt(0);               // part tag
        w.Write7BitEncodedInt(1);               // shared resources: vertex buffer, index buffer, effect
        w.Write7BitEncodedInt(2);
        w.Write7BitEncodedInt(color != null ? 3 : 0);
        w.Write((byte)1);                       // root bone
        if (skin != null)
            WriteSkinning(w, skin.Value);
        else
            w.Write7BitEncodedInt(0);

        // Vertex buffer: VertexPositionNormalTexture, plus BLENDINDICES0 Byte4 and BLENDWEIGHT0 Vector4 when skinned.
        w.Write7BitEncodedInt(VertexR);
        var elements = new List<(VertexElementFormat, VertexElementUsage)>
        {
            (VertexElementFormat.Vector3, VertexElementUsage.Position), (VertexElementFormat.Vector3, VertexElementUsage.Normal),
            (VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate),
        };
        if (skin != null)
        {
            elements.Add((VertexElementFormat.Byte4, VertexElementUsage.BlendIndices));
            elements.Add((VertexElementFormat.Vector4, VertexElementUsage.BlendWeight));
        }
        w.Write(skin != null ? 52 : 32);
        w.Write(elements.Count);
        int offset = 0;
        foreach (var (format, usage) in elements)
        {
            w.Write(offset);
            w.Write((int)format);
            w.Write((int)usage);
            w.Write(0);
            offset += format == VertexElementFormat.Vector2 ? 8 : format == VertexElementFormat.Vector3 ? 12 : format == VertexElementFormat.Vector4 ? 16 : 4;
        }
        w.Write((uint)m.P.Count);
        for (int i = 0; i < m.P.Count; i++)
        {
            WriteVector(w, m.P[i]);
            WriteVector(w, m.N[i]);
            w.Write(m.T[i].X);
            w.Write(m.T[i].Y);
            if (skin != null)
            {
                w.Write(new byte[] { (byte)m.B[i], 0, 0, 0 });
                WriteVector(w, Vector3.UnitX);
                w.Write(0f);
            }
        }

        w.Write7BitEncodedInt(IndexR);
        w.Write(true);                          // 16-bit indices
        w.Write(m.I.Count * 2);
        foreach (ushort i in m.I)
            w.Write(i);

        if (color != null)
        {
            w.Write7BitEncodedInt(MaterialR);
            w.Write("ModelEffect");             // external reference, relative to the model's folder
            w.Write7BitEncodedInt(DictR);
            w.Write(1);
            w.Write7BitEncodedInt(StringR);
            w.Write("DiffuseColor");
            w.Write7BitEncodedInt(Vector3R);
            WriteVector(w, color.Value);
        }

        byte[] body = ms.ToArray();
        using (var file = new BinaryWriter(File.Create(path)))
        {
            file.Write(new byte[] { (byte)'X', (byte)'N', (byte)'B', (byte)'d', 5, 0 });
            file.Write(body.Length + 10);
            file.Write(body);
        }
    }

    /// <summary>
    /// GardaVo.BDESkinningData as MonoGame's ReflectiveReader reads it: AnimationClips, BindPose, InverseBindPose,
    /// SkeletonHierarchy. The skeleton is built upright and carried into model space as turn * m * inverse(turn).
    /// </summary>
    static void WriteSkinning(BinaryWriter w, Matrix turn)
    {
        Matrix back = Matrix.Transpose(turn);
        w.Write7BitEncodedInt(SkinR);
        w.Write7BitEncodedInt(ClipDictR);
        w.Write(Clips.Length);
        foreach (var clip in Clips)
        {
            w.Write7BitEncodedInt(StringR);
            w.Write(clip.Name);
            w.Write7BitEncodedInt(ClipR);
            w.Write(TimeSpan.FromSeconds(clip.Seconds).Ticks);
            w.Write7BitEncodedInt(KeyListR);
            w.Write(Samples * Joints.Length);
            for (int s = 0; s < Samples; s++)
                for (int bone = 0; bone < Joints.Length; bone++)
                {
                    Matrix rotation = Matrix.Identity;
                    float[] ch = clip.Channels;
                    for (int c = 0; c < ch.Length; c += 5)
                        if ((int)ch[c] == bone)
                        {
                            Vector3 axis = ch[c + 1] == 0 ? Vector3.UnitX : ch[c + 1] == 1 ? Vector3.UnitY : Vector3.UnitZ;
                            float angle = ch[c + 2] + ch[c + 3] * MathF.Sin(MathHelper.TwoPi * ((float)s / Samples + ch[c + 4]));
                            rotation *= Matrix.CreateFromAxisAngle(axis, MathHelper.ToRadians(angle));
                        }
                    w.Write7BitEncodedInt(KeyR);
                    w.Write(bone);
                    w.Write(TimeSpan.FromSeconds(clip.Seconds * s / Samples).Ticks);
                    WriteMatrix(w, turn * rotation * Local(bone) * back);
                }
        }
        w.Write7BitEncodedInt(MatrixListR);
        w.Write(Joints.Length);
        for (int bone = 0; bone < Joints.Length; bone++)
            WriteMatrix(w, turn * Local(bone) * back);
        w.Write7BitEncodedInt(MatrixListR);
        w.Write(Joints.Length);
        for (int bone = 0; bone < Joints.Length; bone++)
            WriteMatrix(w, turn * Matrix.CreateTranslation(-Joints[bone]) * back);
        w.Write7BitEncodedInt(IntListR);
        w.Write(Parents.Length);
        foreach (int parent in Parents)
            w.Write(parent);
    }

    static Matrix Local(int bone)
    {
        return Matrix.CreateTranslation(Joints[bone] - (bone > 0 ? Joints[Parents[bone]] : Vector3.Zero));
    }

    static void WriteVector(BinaryWriter w, Vector3 v)
    {
        w.Write(v.X);
        w.Write(v.Y);
        w.Write(v.Z);
    }

    static void WriteMatrix(BinaryWriter w, Matrix m)
    {
        for (int i = 0; i < 16; i++)
            w.Write(m[i]);
    }
}
