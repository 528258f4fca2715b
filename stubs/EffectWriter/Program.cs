// Stands in for MonoGame's effect compiler (fxc + mgfxc), which needs Wine and cannot run here.
// Writes the engine's effects as MGFX effects for the OpenGL profile inside XNB files, laid out the way
// mgfxc lays out MojoShader's GLSL: uniforms packed into vec4 arrays named after their constant buffer
// (vs_uniforms_vec4 / ps_uniforms_vec4), samplers ps_s0.., vertex attributes listed by usage and index,
// and the posFixup uniform in every vertex shader. Matrices arrive as XNA columns (EffectParameter
// transposes them), so "v * M" in GLSL is XNA's Vector4.Transform(v, M).
// Usage: dotnet EffectWriter.dll <outDir>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

static class Program
{
    /// <summary>
    /// HLSL-like type: parameter class and type as EffectParameter reads them, rows, columns, vec4
    /// registers taken, and the GLSL expression that reads it ("#k" is register k of the value).
    /// </summary>
    static readonly Dictionary<string, (int Class, int Type, int Rows, int Cols, int Regs, string Expr)> Types = new()
    {
        ["float"] = (0, 3, 1, 1, 1, "#0.x"),
        ["float2"] = (1, 3, 1, 2, 1, "#0.xy"),
        ["float3"] = (1, 3, 1, 3, 1, "#0.xyz"),
        ["float4"] = (1, 3, 1, 4, 1, "#0"),
        ["float4x4"] = (2, 3, 4, 4, 4, "mat4(#0, #1, #2, #3)"),
        ["bool"] = (0, 1, 1, 1, 1, "(#0.x != 0.0)"),
        ["int"] = (0, 2, 1, 1, 1, "int(#0.x)"),
        ["texture"] = (3, 7, 0, 0, 0, null),
    };

    static readonly string[] Usages = { "POSITION", "COLOR", "TEXCOORD", "NORMAL", "BINORMAL", "TANGENT", "BLENDINDICES", "BLENDWEIGHT" };

    /// <summary>G-buffer and shadow maps are read texel for texel.</summary>
    static readonly HashSet<string> PointClamp = new() { "colorMap", "normalMap", "depthMap", "lightMap", "ShadowMap" };

    class Param { public string Name, Type; public int Count; public float[] Init; }

    class Shader
    {
        public bool Vertex;
        public byte[] Code;
        public List<(int Param, string Name)> Samplers = new();
        public List<int> CBuffers = new();
        public List<(string Name, int Usage, int Index)> Attributes = new();
    }

    class CBuffer { public string Name; public int Size; public List<(int Param, int Offset)> Params = new(); }

    const string QuadVS = @"varying vec4 vTexCoord0;
varying vec4 vPos;
void main()
{
    vTexCoord0 = a_TEXCOORD0;
    vPos = vec4(a_POSITION0.xyz, 1.0);
    emit(vPos);
}";

    const string VolumeVS = @"varying vec4 vPos;
void main()
{
    vPos = a_POSITION0 * World * View * Projection;
    emit(vPos);
}";

    // Reads the G-buffer under the pixel: normal, and world position rebuilt from the stored z/w.
    const string Lit = @"varying vec4 vPos;
vec2 uv;
vec3 N;
vec3 P;
void gbuffer()
{
    uv = vPos.xy / vPos.w * vec2(0.5, -0.5) + 0.5;
    N = texture2D(normalMap, uv).xyz * 2.0 - 1.0;
    vec4 w = vec4(vPos.xy / vPos.w, texture2D(depthMap, uv).r, 1.0) * InvertViewProjection;
    P = w.xyz / w.w;
}
";

    const string Shadow = @"float shadow()
{
    if (!CastsShadows)
        return 1.0;
    vec4 l = vec4(P, 1.0) * lightViewProjection;
    vec2 s = l.xy / l.w * vec2(0.5, -0.5) + 0.5;
    if (s.x < 0.0 || s.y < 0.0 || s.x > 1.0 || s.y > 1.0)
        return 1.0;
    return l.z / l.w - DepthBias - 0.002 > texture2D(ShadowMap, s).r ? 1.0 - ShadeReductionPercentage : 1.0;
}
";

    const string Skin = @"mat4 skin()
{
    return Bones(int(a_BLENDINDICES0.x)) * a_BLENDWEIGHT0.x + Bones(int(a_BLENDINDICES0.y)) * a_BLENDWEIGHT0.y
        + Bones(int(a_BLENDINDICES0.z)) * a_BLENDWEIGHT0.z + Bones(int(a_BLENDINDICES0.w)) * a_BLENDWEIGHT0.w;
}
";

    const string Instance = "mat4(a_BLENDWEIGHT0, a_BLENDWEIGHT1, a_BLENDWEIGHT2, a_BLENDWEIGHT3) * (v * World)";

    const string GBufferPS = @"varying vec3 vNormal;
varying vec4 vPos;
void main()
{
    vec3 n = normalize(vNormal) * 0.5 + 0.5;
    gl_FragData[0] = vec4(DrawNormals ? n : DiffuseColor, SpecularIntensity);
    gl_FragData[1] = vec4(n, SpecularPower);
    gl_FragData[2] = vec4(vPos.z / vPos.w, 0.0, 0.0, 0.0);
}";

    const string DepthPS = @"varying vec4 vPos;
void main()
{
    gl_FragColor = vec4(vPos.z / vPos.w, 0.0, 0.0, 1.0);
}";

    static string DrawVS(string world)
    {
        return @"varying vec3 vNormal;
varying vec4 vPos;
vec4 world(vec4 v) { return " + world + @"; }
void main()
{
    vNormal = world(vec4(a_NORMAL0.xyz, 0.0)).xyz;
    vPos = world(a_POSITION0) * View * Projection;
    emit(vPos);
}";
    }

    static string ShadowVS(string world)
    {
        return "varying vec4 vPos;\nvec4 world(vec4 v) { return " + world + "; }\n"
            + "void main()\n{\n    vPos = world(a_POSITION0) * LightViewProjection;\n    emit(vPos);\n}";
    }

    /// <summary>Pixel shader for SpriteBatch: SpriteEffect's vertex shader stays and feeds vTexCoord0.</summary>
    static string Sprite(string body)
    {
        return "varying vec4 vTexCoord0;\nvoid main()\n{\n    vec2 uv = vTexCoord0.xy;\n" + body + "\n}";
    }

    static int Main(string[] args)
    {
        string fx = Path.Combine(args[0], "GardaVo2Content", "Effects");
        Directory.CreateDirectory(fx);
        Directory.CreateDirectory(Path.Combine(args[0], "Content"));
        const string light = "texture colorMap; texture normalMap; texture depthMap; float3 Color; float3 cameraPosition; float4x4 InvertViewProjection; float2 halfPixel;";
        const string shadows = "bool CastsShadows; float4x4 lightViewProjection; texture ShadowMap; float2 ShadowMapSize; float DepthBias; float ShadeReductionPercentage; float NumberOfSamples;";
        const string volume = "float4x4 World; float4x4 View; float4x4 Projection; float3 lightPosition; float lightRadius;";

        Write(fx, "ClearGBuffer", "", ("Clear", QuadVS, @"void main()
{
    gl_FragData[0] = vec4(0.0);
    gl_FragData[1] = vec4(0.5, 0.5, 0.5, 0.0);
    gl_FragData[2] = vec4(1.0, 0.0, 0.0, 0.0);
}"));
        Write(fx, "ClearLight", "", ("Clear", QuadVS, "void main()\n{\n    gl_FragColor = vec4(0.0);\n}"));
        Write(fx, "RestoreDepthBuffer", "texture DepthTexture;", ("Restore", null, Sprite(@"    gl_FragDepth = texture2D(DepthTexture, uv).r;
    gl_FragColor = vec4(0.0);")));
        Write(fx, "BloomExtract", "texture TextureSampler; float BloomThreshold;", ("BloomExtract", null, Sprite(
            "    gl_FragColor = clamp((texture2D(TextureSampler, uv) - BloomThreshold) / (1.0 - BloomThreshold), 0.0, 1.0);")));
        Write(fx, "GaussianBlur", "texture TextureSampler; float SampleWeights[15]; float2 SampleOffsets[15];", ("GaussianBlur", null, Sprite(@"    vec4 c = vec4(0.0);
    for (int i = 0; i < 15; i++)
        c += texture2D(TextureSampler, uv + SampleOffsets(i)) * SampleWeights(i);
    gl_FragColor = c;")));
        // The scene comes from BaseTexture (sampler s1): MonoGame binds every sampler from its parameter.
        Write(fx, "BloomCombine", "texture TextureSampler; texture BaseTexture; float BloomIntensity; float BaseIntensity; float BloomSaturation; float BaseSaturation;",
            ("BloomCombine", null, "vec4 adjust(vec4 c, float s) { return mix(vec4(dot(c.rgb, vec3(0.3, 0.59, 0.11))), c, s); }\n" + Sprite(@"    vec4 bloom = adjust(texture2D(TextureSampler, uv), BloomSaturation) * BloomIntensity;
    vec4 base = adjust(texture2D(BaseTexture, uv), BaseSaturation) * BaseIntensity;
    gl_FragColor = base * (1.0 - clamp(bloom, 0.0, 1.0)) + bloom;")));
        Write(fx, "FilmRealEffect", "texture TextureSampler; texture NoiseMap; float Speed; float ScratchIntensity; float gTimer;",
            ("FilmReal", null, Sprite("    gl_FragColor = texture2D(TextureSampler, uv);")));
        Write(fx, "StaticEffect", "texture TextureSampler; float fNintensity; float fSintensity; int fScount; bool Monochrome; float Timer;", ("Static", null, Sprite(@"    vec4 c = texture2D(TextureSampler, uv);
    gl_FragColor = Monochrome ? vec4(vec3(dot(c.rgb, vec3(0.3, 0.59, 0.11))), c.a) : c;")));
        Write(fx, "DirectionalLight", light + "float3 lightDirection;" + shadows, ("DirectionalLight", QuadVS, Lit + Shadow + @"void main()
{
    gbuffer();
    gl_FragColor = vec4(Color * max(dot(N, -normalize(lightDirection)), 0.0) * shadow(), 0.0);
}"));
        Write(fx, "PointLight", light + volume + "float lightIntensity;", ("PointLight", VolumeVS, Lit + @"void main()
{
    gbuffer();
    vec3 L = lightPosition - P;
    float a = clamp(1.0 - length(L) / lightRadius, 0.0, 1.0);
    gl_FragColor = vec4(Color * max(dot(N, normalize(L)), 0.0) * a * lightIntensity, 0.0);
}"));
        // The cone "angles" arrive as the cosines of the half cone angles.
        Write(fx, "SpotLight", light + volume + "float3 lightDirection; float LightInnerConeAngle; float LightOuterConeAngle; float LightIntensity;" + shadows,
            ("SpotLight", VolumeVS, Lit + Shadow + @"void main()
{
    gbuffer();
    vec3 L = lightPosition - P;
    float a = clamp(1.0 - length(L) / lightRadius, 0.0, 1.0);
    float c = smoothstep(LightOuterConeAngle, LightInnerConeAngle, dot(-normalize(L), normalize(lightDirection)));
    gl_FragColor = vec4(Color * max(dot(N, normalize(L)), 0.0) * a * c * LightIntensity * shadow(), 0.0);
}"));
        Write(fx, "CombineFinal", "texture colorMap; texture lightMap; float2 halfPixel;", ("CombineFinal", QuadVS, @"varying vec4 vTexCoord0;
void main()
{
    gl_FragColor = vec4(texture2D(colorMap, vTexCoord0.xy).rgb * texture2D(lightMap, vTexCoord0.xy).rgb, 1.0);
}"));
        // Corners come from the texture coordinate; the quad turns about the vertex normal (up) to face the camera.
        Write(fx, "Billboard", "float3 Position; float4x4 View; float4x4 Projection; float BillboardWidth; float BillboardHeight; texture Texture; float AlphaTestDirection; texture LightMap; float2 halfPixel;",
            ("Billboard", @"varying vec4 vTexCoord0;
void main()
{
    mat4 view = View;
    vec3 right = normalize(view[0].xyz);
    vec3 up = normalize(a_NORMAL0.xyz);
    vec3 p = Position + (a_TEXCOORD0.x - 0.5) * BillboardWidth * right + (0.5 - a_TEXCOORD0.y) * BillboardHeight * up;
    vTexCoord0 = a_TEXCOORD0;
    emit(vec4(p, 1.0) * view * Projection);
}", @"varying vec4 vTexCoord0;
void main()
{
    vec4 c = texture2D(Texture, vTexCoord0.xy);
    if ((c.a - 0.95) * AlphaTestDirection < 0.0)
        discard;
    gl_FragColor = c;
}"));
        // XNA Particles3D sample maths: Random.x stretches the life, .y picks the size, .z the colour, .w the spin.
        Write(fx, "ParticleEffect", "float4x4 View; float4x4 Projection; float2 ViewportScale; float CurrentTime; float Duration; float DurationRandomness; float EndVelocity; float3 Gravity; float4 MinColor; float4 MaxColor; float2 RotateSpeed; float2 StartSize; float2 EndSize; texture Texture; texture LightMap; float2 halfPixel;",
            ("Particles", @"varying vec4 vTexCoord0;
varying vec4 vFrontColor;
void main()
{
    vec4 r = a_COLOR0;
    float age = (CurrentTime - a_TEXCOORD0.x) * (1.0 + r.x * DurationRandomness);
    float n = clamp(age / Duration, 0.0, 1.0);
    vec3 p = a_POSITION1.xyz + a_NORMAL0.xyz * (n + (EndVelocity - 1.0) * n * n * 0.5) * Duration + Gravity * age * n;
    vec4 pos = vec4(p, 1.0) * View * Projection;
    mat4 proj = Projection;
    float size = mix(mix(StartSize.x, StartSize.y, r.y), mix(EndSize.x, EndSize.y, r.y), n) * proj[1].y;
    float a = mix(RotateSpeed.x, RotateSpeed.y, r.w) * age;
    vec2 k = a_POSITION0.xy;
    pos.xy += vec2(k.x * cos(a) + k.y * sin(a), k.y * cos(a) - k.x * sin(a)) * size * ViewportScale;
    vFrontColor = mix(MinColor, MaxColor, r.z);
    vFrontColor.a *= n * (1.0 - n) * (1.0 - n) * 6.7;
    vTexCoord0 = vec4((k + 1.0) * 0.5, 0.0, 0.0);
    emit(pos);
}", @"varying vec4 vTexCoord0;
varying vec4 vFrontColor;
void main()
{
    gl_FragColor = texture2D(Texture, vTexCoord0.xy) * vFrontColor;
}"));
        Write(Path.Combine(args[0], "Content"), "ModelEffect", "float4x4 World; float4x4 View; float4x4 Projection; float SpecularIntensity; float SpecularPower; bool UseNormalMap; bool DrawNormals; texture Texture; float3 DiffuseColor = 1 1 1; float4x4 Bones[32]; float4x4 LightViewProjection;",
            ("StaticDraw", DrawVS("v * World"), GBufferPS),
            ("SkinnedDraw", Skin + DrawVS("v * skin() * World"), GBufferPS),
            ("InstancedDraw", DrawVS(Instance), GBufferPS),
            ("StaticShadow", ShadowVS("v * World"), DepthPS),
            ("SkinnedShadow", Skin + ShadowVS("v * skin() * World"), DepthPS));
        return 0;
    }

    /// <summary>Builds one effect (one pass per technique; a null vertex shader keeps the device's) and writes it as an XNB.</summary>
    static void Write(string dir, string name, string decls, params (string Name, string VS, string PS)[] techniques)
    {
        var ps = new List<Param>();
        foreach (Match m in Regex.Matches(decls, @"(\w+)\s+(\w+)(?:\[(\d+)\])?(?:\s*=\s*([^;]*))?;"))
            ps.Add(new Param
            {
                Type = m.Groups[1].Value, Name = m.Groups[2].Value, Count = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0,
                Init = m.Groups[4].Success ? m.Groups[4].Value.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(float.Parse).ToArray() : null,
            });
        var cbuffers = new List<CBuffer>();
        var shaders = new List<Shader>();
        var sources = new List<string>();
        int ShaderIndex(bool vertex, string body)
        {
            if (body == null)
                return -1;
            string key = (vertex ? "vs" : "ps") + body;
            if (!sources.Contains(key))
            {
                sources.Add(key);
                shaders.Add(Build(vertex, body, ps, cbuffers));
            }
            return sources.IndexOf(key);
        }
        var passes = techniques.Select(t => (t.Name, VS: ShaderIndex(true, t.VS), PS: ShaderIndex(false, t.PS))).ToList();

        var body = new MemoryStream();
        var w = new BinaryWriter(body);
        w.Write(cbuffers.Count);
        foreach (var cb in cbuffers)
        {
            w.Write(cb.Name);
            w.Write((short)cb.Size);
            w.Write(cb.Params.Count);
            foreach (var (param, offset) in cb.Params)
            {
                w.Write(param);
                w.Write((ushort)offset);
            }
        }
        w.Write(shaders.Count);
        foreach (var s in shaders)
        {
            w.Write(s.Vertex);
            w.Write(s.Code.Length);
            w.Write(s.Code);
            w.Write((byte)s.Samplers.Count);
            for (int i = 0; i < s.Samplers.Count; i++)
            {
                w.Write((byte)0); // Sampler2D
                w.Write((byte)i); // texture slot
                w.Write((byte)i); // sampler slot
                bool point = PointClamp.Contains(ps[s.Samplers[i].Param].Name);
                w.Write(point);
                if (point)
                {
                    w.Write(new byte[] { 1, 1, 1, 0, 0, 0, 0, 1 }); // clamp U/V/W, border colour, point filter
                    w.Write(4); // max anisotropy
                    w.Write(0); // max mip level
                    w.Write(0f); // mip LOD bias
                }
                w.Write(s.Samplers[i].Name);
                w.Write((byte)s.Samplers[i].Param);
            }
            w.Write((byte)s.CBuffers.Count);
            foreach (int c in s.CBuffers)
                w.Write((byte)c);
            w.Write((byte)s.Attributes.Count);
            foreach (var a in s.Attributes)
            {
                w.Write(a.Name);
                w.Write((byte)a.Usage);
                w.Write((byte)a.Index);
                w.Write((short)0); // location, looked up when the program links
            }
        }
        w.Write(ps.Count);
        foreach (var p in ps)
            WriteParam(w, p, false);
        w.Write(techniques.Length);
        foreach (var (tech, vs, pix) in passes)
        {
            w.Write(tech);
            w.Write(0); // annotations
            w.Write(1); // passes
            w.Write("P0");
            w.Write(0);
            w.Write(vs);
            w.Write(pix);
            w.Write(false); // no blend, depth-stencil or rasterizer state
            w.Write(false);
            w.Write(false);
        }

        var mgfx = new MemoryStream();
        var m2 = new BinaryWriter(mgfx);
        uint key = 2166136261; // FNV-1a: the device caches effects by this key
        foreach (byte b in body.ToArray())
            key = (key ^ b) * 16777619;
        m2.Write(Encoding.ASCII.GetBytes("MGFX"));
        m2.Write((byte)10); // MGFX version
        m2.Write((byte)0); // OpenGL profile
        m2.Write(key);
        m2.Write(body.ToArray());
        m2.Write(Encoding.ASCII.GetBytes("MGFX"));

        var xnb = new MemoryStream();
        var x = new BinaryWriter(xnb);
        x.Write(Encoding.ASCII.GetBytes("XNBd"));
        x.Write((byte)5); // XNB version
        x.Write((byte)0); // not compressed
        x.Write(0); // file size, patched below
        x.Write((byte)1); // one type reader
        x.Write("Microsoft.Xna.Framework.Content.EffectReader, MonoGame.Framework");
        x.Write(0);
        x.Write((byte)0); // no shared resources
        x.Write((byte)1); // the asset uses reader 1
        x.Write((int)mgfx.Length);
        x.Write(mgfx.ToArray());
        x.Seek(6, SeekOrigin.Begin);
        x.Write((int)xnb.Length);
        File.WriteAllBytes(Path.Combine(dir, name + ".xnb"), xnb.ToArray());
    }

    static void WriteParam(BinaryWriter w, Param p, bool element)
    {
        var t = Types[p.Type];
        w.Write((byte)t.Class);
        w.Write((byte)t.Type);
        w.Write(element ? "" : p.Name);
        w.Write(""); // semantic
        w.Write(0); // annotations
        w.Write((byte)t.Rows);
        w.Write((byte)t.Cols);
        int elements = element ? 0 : p.Count;
        w.Write(elements);
        for (int i = 0; i < elements; i++)
            WriteParam(w, p, true);
        w.Write(0); // struct members
        if (elements == 0 && t.Regs > 0)
            for (int i = 0; i < t.Rows * t.Cols; i++)
                w.Write(p.Init != null ? p.Init[i] : 0f);
    }

    /// <summary>
    /// Wraps a GLSL body in what MojoShader would emit around it: precision guards, the uniform array with
    /// a #define per parameter the body names, samplers, attributes (a_USAGEn) and, for vertex shaders,
    /// emit(), which applies posFixup and moves z from D3D's 0..1 to GL's -1..1.
    /// </summary>
    static Shader Build(bool vertex, string body, List<Param> ps, List<CBuffer> cbuffers)
    {
        var s = new Shader { Vertex = vertex };
        var cb = new CBuffer { Name = vertex ? "vs_uniforms_vec4" : "ps_uniforms_vec4" };
        var defs = new StringBuilder();
        int reg = 0;
        for (int i = 0; i < ps.Count; i++)
        {
            var p = ps[i];
            if (!Regex.IsMatch(body, @"\b" + p.Name + @"\b"))
                continue;
            var t = Types[p.Type];
            if (t.Regs == 0)
            {
                string sampler = "ps_s" + s.Samplers.Count;
                s.Samplers.Add((i, sampler));
                defs.Append($"uniform sampler2D {sampler};\n#define {p.Name} {sampler}\n");
                continue;
            }
            string baseReg = p.Count > 0 ? $"{reg}+{t.Regs}*(i)" : reg.ToString();
            string expr = Regex.Replace(t.Expr, @"#(\d)", m => $"{cb.Name}[{baseReg}+{m.Groups[1].Value}]");
            defs.Append($"#define {p.Name}{(p.Count > 0 ? "(i)" : "")} {expr}\n");
            cb.Params.Add((i, reg * 16));
            reg += t.Regs * Math.Max(p.Count, 1);
        }
        var code = new StringBuilder("#ifdef GL_ES\nprecision " + (vertex ? "highp" : "mediump") + " float;\nprecision mediump int;\n#endif\n");
        if (reg > 0)
        {
            cb.Size = reg * 16;
            s.CBuffers.Add(cbuffers.Count);
            cbuffers.Add(cb);
            code.Append($"uniform vec4 {cb.Name}[{reg}];\n");
        }
        code.Append(defs);
        if (vertex)
        {
            foreach (Match m in Regex.Matches(body, @"\ba_([A-Z]+)(\d)\b"))
                if (!s.Attributes.Any(a => a.Name == m.Value))
                {
                    s.Attributes.Add((m.Value, Array.IndexOf(Usages, m.Groups[1].Value), int.Parse(m.Groups[2].Value)));
                    code.Append($"attribute vec4 {m.Value};\n");
                }
            code.Append("uniform vec4 posFixup;\nvoid emit(vec4 p)\n{\n    gl_Position = vec4(p.x, p.y * posFixup.y, p.z * 2.0 - p.w, p.w);\n"
                + "    gl_Position.xy += posFixup.zw * p.w;\n}\n");
        }
        // The GLSL goes into the effect unchecked. mgfxc's fxc step rejects a faulty shader at
        // build time, but an error in a body here shows only when MonoGame compiles the shader on
        // the device at run time.
        s.Code = Encoding.ASCII.GetBytes(code.Append(body).Append('\n').ToString());
        return s;
    }
}
