'use strict';
/*
 * The app's SEO engine. Services/SeoJsBridgeService.cs runs
 *     node bridge_runner.js <htmlFile> <url> <outJsonFile>
 * and reads the JSON written here into Services/JsBridgeResult.cs: camelCase keys, whole numbers
 * for ints, "" rather than null for text. Plain Node.js with no packages: the page is read by the
 * small tokenizer below and every figure comes from the page and its URL. No browser runs, so the
 * Core Web Vitals are estimates from the page's weight and resources.
 */
const fs = require('fs');

const [htmlFile, pageUrl = '', outFile] = process.argv.slice(2);
const html = fs.readFileSync(htmlFile, 'utf8');

// ------------------------------------------------------------------ reading the HTML

const ENTITIES = { amp: '&', lt: '<', gt: '>', quot: '"', apos: "'", nbsp: ' ', copy: '©' };

function decode(s) {
    return s.replace(/&(#x[\da-f]+|#\d+|[a-z]+);/gi, (entity, name) => {
        if (name[0] !== '#') return ENTITIES[name.toLowerCase()] ?? entity;
        const code = /x/i.test(name[1]) ? parseInt(name.slice(2), 16) : parseInt(name.slice(1), 10);
        return code > 0 && code <= 0x10ffff ? String.fromCodePoint(code) : entity;
    });
}

const collapse = s => s.replace(/\s+/g, ' ').trim();

function parseAttrs(s) {
    const attrs = {};
    for (const m of s.matchAll(/([^\s"'>\/=]+)(?:\s*=\s*(?:"([^"]*)"|'([^']*)'|([^\s>]+)))?/g)) {
        const key = m[1].toLowerCase();
        if (!(key in attrs)) attrs[key] = decode(m[2] ?? m[3] ?? m[4] ?? '');
    }
    return attrs;
}

// Elements whose text is read raw up to their closing tag, and elements whose text is not shown.
const RAW_TEXT = new Set(['script', 'style', 'textarea', 'title']);
const HIDDEN = new Set(['noscript', 'template', 'svg']);

/**
 * One pass over the markup. Every start tag becomes an element {name, attrs, inBody, picture}
 * in document order; headings and links also get the text inside them, raw-text elements their
 * content. Visible text is gathered in page.text.
 */
function parse(src) {
    const page = { elements: [], text: [], title: null };
    const open = [], pictures = [];
    let hidden = 0, inBody = false;
    const token = /<!--[\s\S]*?(?:-->|$)|<![^>]*>|<\/?([a-zA-Z][\w:-]*)((?:"[^"]*"|'[^']*'|[^'">])*)>|[^<]+|</g;
    for (let m; (m = token.exec(src));) {
        const [tok, rawName, rawAttrs] = m;
        if (!rawName) {
            if (!tok.startsWith('<!')) {
                const text = decode(tok);
                if (!hidden) page.text.push(text);
                for (const el of open) el.text += text;
            }
            continue;
        }
        const name = rawName.toLowerCase();
        if (tok[1] === '/') {
            if (HIDDEN.has(name)) hidden = Math.max(0, hidden - 1);
            if (name === 'picture') pictures.pop();
            const i = open.map(el => el.name).lastIndexOf(name);
            if (i >= 0) open.splice(i, 1);
            continue;
        }
        const el = { name, attrs: parseAttrs(rawAttrs), inBody, picture: pictures[pictures.length - 1] || null };
        page.elements.push(el);
        if (name === 'body') inBody = true;
        if (/\/\s*$/.test(rawAttrs)) continue;
        if (RAW_TEXT.has(name)) {
            const close = new RegExp(`</${name}\\s*>`, 'ig');
            close.lastIndex = token.lastIndex;
            const end = close.exec(src);
            el.text = src.slice(token.lastIndex, end ? end.index : src.length);
            token.lastIndex = end ? close.lastIndex : src.length;
            if (name === 'title' && !inBody && page.title === null) page.title = collapse(decode(el.text));
        } else if (HIDDEN.has(name)) {
            hidden++;
        } else if (name === 'picture') {
            pictures.push(el);
        } else if (/^(h[1-6]|a)$/.test(name)) {
            el.text = '';
            open.push(el);
        }
    }
    return page;
}

const page = parse(html);
const all = name => page.elements.filter(e => e.name === name);
const attr = (e, key) => (e.attrs[key] || '').trim();
const rels = e => attr(e, 'rel').toLowerCase().split(/\s+/);

/** Content of <meta name|property="key">, or null when the page has no such tag. */
function meta(key) {
    const e = all('meta').find(m => [m.attrs.name, m.attrs.property].some(v => (v || '').trim().toLowerCase() === key));
    return e ? collapse(e.attrs.content || '') : null;
}

// ------------------------------------------------------------------ URLs, links and requests

let pageLoc = null;
try { pageLoc = new URL(pageUrl); } catch { /* left null: URL-based checks report unable-to-check */ }

function resolve(u, base) {
    try { return new URL(u, base).href; } catch { return u; }
}
const baseHref = all('base').map(e => attr(e, 'href')).find(Boolean);
const baseUrl = baseHref ? resolve(baseHref, pageLoc?.href) : pageLoc?.href;
const absolute = u => resolve(u, baseUrl);

const hostOf = u => { try { return new URL(u).hostname.replace(/^www\./, ''); } catch { return ''; } };
const siteHost = pageLoc ? pageLoc.hostname.replace(/^www\./, '') : '';
const isHttps = pageLoc?.protocol === 'https:';

const links = all('a')
    .map(el => ({ el, href: attr(el, 'href'), text: collapse(el.text || '') }))
    .filter(l => l.href && !/^(#|javascript:)/i.test(l.href))
    .map(l => {
        const url = absolute(l.href), web = /^https?:/i.test(url);
        return { ...l, url, internal: web && hostOf(url) === siteHost, external: web && hostOf(url) !== siteHost };
    });

const KIND_BY_EXTENSION = [[/\.m?js$/, 'js'], [/\.css$/, 'css'], [/\.(png|jpe?g|gif|webp|avif|svg|ico|bmp)$/, 'images'], [/\.(woff2?|ttf|otf|eot)$/, 'fonts']];
const PRELOAD_KIND = { script: 'js', style: 'css', font: 'fonts', image: 'images', document: 'html' };

// Every resource the page references, by absolute URL (so repeats count once) -> request kind.
const requests = new Map();
function request(u, kind) {
    u = (u || '').trim();
    if (!u || /^(data|blob|about|javascript):/i.test(u)) return;
    const url = absolute(u);
    const path = url.split(/[?#]/)[0].toLowerCase();
    if (!requests.has(url)) requests.set(url, kind || (KIND_BY_EXTENSION.find(([re]) => re.test(path)) || [])[1] || 'other');
}
function cssRequests(css) {
    for (const m of css.matchAll(/@import\s+(?:url\()?\s*['"]?([^'")\s;]+)/gi)) request(m[1], 'css');
    for (const m of css.matchAll(/url\(\s*['"]?([^'")]+)/gi)) request(m[1]);
}
const firstSrcset = s => (s || '').trim().split(/\s+/)[0];

for (const e of page.elements) {
    const a = e.attrs;
    if (e.name === 'script') request(a.src, 'js');
    else if (e.name === 'link') {
        const rel = rels(e);
        if (rel.includes('stylesheet')) request(a.href, 'css');
        else if (rel.includes('icon') || rel.includes('apple-touch-icon')) request(a.href, 'images');
        else if (rel.includes('modulepreload')) request(a.href, 'js');
        else if (rel.includes('preload')) request(a.href, PRELOAD_KIND[(a.as || '').toLowerCase()]);
        else if (rel.includes('manifest')) request(a.href, 'other');
    }
    else if (e.name === 'img') request(a.src || firstSrcset(a.srcset), 'images');
    else if (e.name === 'iframe') request(a.src, 'html');
    else if (e.name === 'video') { request(a.poster, 'images'); request(a.src, 'other'); }
    else if (e.name === 'audio' || e.name === 'embed' || (e.name === 'source' && !e.picture)) request(a.src, 'other');
    else if (e.name === 'object') request(a.data, 'other');
    else if (e.name === 'style') cssRequests(e.text || '');
    if (a.style) cssRequests(a.style);
}
const requestBreakdown = { html: 1, js: 0, css: 0, images: 0, fonts: 0, other: 0 };
for (const kind of requests.values()) requestBreakdown[kind]++;
const requestTotal = Object.values(requestBreakdown).reduce((x, y) => x + y, 0);

// ------------------------------------------------------------------ page facts

const title = page.title;  // null when the page has no <title>
const description = meta('description');
const bodyText = collapse(page.text.join(' '));
const headings = page.elements.filter(e => /^h[1-6]$/.test(e.name)).map(e => ({ level: +e.name[1], text: collapse(e.text || '') }));
const headingOutline = headings.map(h => `<H${h.level}> ${h.text}`);

for (const s of all('source')) {
    if (s.picture && /webp|avif/i.test(`${s.attrs.type || ''} ${s.attrs.srcset || ''}`)) s.picture.modern = true;
}
const imageAudit = all('img').map(e => {
    const src = attr(e, 'src') || attr(e, 'data-src') || firstSrcset(e.attrs.srcset);
    const dataType = /^data:image\/([a-z0-9]+)/i.exec(src);
    const extension = /\.([a-z0-9]+)$/i.exec(src.split(/[?#]/)[0]);
    const format = (dataType ? dataType[1] : extension ? extension[1] : 'img').toUpperCase().replace('JPEG', 'JPG').replace('SVG+XML', 'SVG');
    const alt = e.attrs.alt ?? '';
    return {
        src: src && !src.startsWith('data:') ? absolute(src) : src,
        alt,
        width: attr(e, 'width') || '-',
        height: attr(e, 'height') || '-',
        format,
        hasAlt: alt.trim() !== '',
        srcset: !!attr(e, 'srcset'),
        hasPicture: !!e.picture,
        modern: ['WEBP', 'AVIF', 'JXL'].includes(format) || !!e.picture?.modern,
        hasDims: !!attr(e, 'width') && !!attr(e, 'height')
    };
});
const missingAlt = imageAudit.filter(i => !i.hasAlt).length;

const isJs = s => !attr(s, 'type') || /javascript|ecmascript|module/i.test(attr(s, 'type'));
const scripts = all('script').filter(isJs);
const blockingScripts = scripts.filter(s => !s.inBody && s.attrs.src && !('async' in s.attrs) && !('defer' in s.attrs) && attr(s, 'type') !== 'module').length;
const headStylesheets = all('link').filter(e => !e.inBody && rels(e).includes('stylesheet') && attr(e, 'media') !== 'print').length;
const inlineScriptKb = scripts.filter(s => !s.attrs.src).reduce((n, s) => n + Buffer.byteLength(s.text || ''), 0) / 1024;
const htmlKb = Buffer.byteLength(html) / 1024;

// Structured data: every object inside the JSON-LD blocks, and the types named there or by microdata.
const schemaNodes = [];
let invalidJsonLd = 0;
const collectNodes = v => {
    if (Array.isArray(v)) v.forEach(collectNodes);
    else if (v && typeof v === 'object') { schemaNodes.push(v); Object.values(v).forEach(collectNodes); }
};
for (const s of all('script').filter(s => /ld\+json/i.test(attr(s, 'type')))) {
    try { collectNodes(JSON.parse(s.text)); } catch { invalidJsonLd++; }
}
const schemaTypes = [...new Set([
    ...schemaNodes.flatMap(n => [].concat(n['@type'] || []).map(String)),
    ...page.elements.flatMap(e => attr(e, 'itemtype').split(/\s+/).filter(Boolean).map(t => t.split('/').pop()))
])];
const schemaType = (...names) => schemaTypes.find(t => names.some(n => n.toLowerCase() === t.toLowerCase())) || '';
const schemaValue = key => schemaNodes.map(n => n[key]).find(v => v != null && v !== '');
const label = v => v == null ? '' : typeof v !== 'object' ? String(v) : Array.isArray(v) ? label(v[0]) : label(v.name ?? v['@id']);
const hasItemprop = name => page.elements.some(e => attr(e, 'itemprop').toLowerCase() === name.toLowerCase());

// ------------------------------------------------------------------ keywords

const STOP_WORDS = new Set(('a about above after again against all also am an and any are aren as at be because been before ' +
    'being below between both but by can cannot could did do does doing don down during each even every few for from ' +
    'further get gets got had has have having he her here hers herself him himself his how however i if in into is it ' +
    'its itself just let like made make many may me might more most much must my myself need new no nor not now of off ' +
    'on once one only or other our ours ourselves out over own per same see she should since so some such than that the ' +
    'their theirs them themselves then there these they this those through thus to too two under until up upon us use ' +
    'used using very via was way we well were what when where whether which while who whom whose why will with within ' +
    'without would yes yet you your yours yourself yourselves').split(' '));

const wordsOf = s => (s.toLowerCase().match(/[\p{L}\p{N}]+(?:['’-][\p{L}\p{N}]+)*/gu) || []).map(w => w.replace(/['’]s$/, ''));
const isKeyword = w => w.length > 2 && !STOP_WORDS.has(w) && !/^\d+$/.test(w) && !/['’]/.test(w);
const words = wordsOf(bodyText);
const ranked = map => [...map].sort((x, y) => y[1] - x[1]);
const tally = (map, key) => map.set(key, (map.get(key) || 0) + 1);

const freq = new Map(), pairs = new Map();
words.forEach((w, i) => {
    if (!isKeyword(w)) return;
    tally(freq, w);
    if (isKeyword(words[i + 1] || '')) tally(pairs, `${w} ${words[i + 1]}`);
});
const keywordFreq = ranked(freq).slice(0, 45).map(([word, count]) => ({ word, count }));
const relatedKeywords = ranked(pairs).filter(([, n]) => n > 1).slice(0, 10).map(([phrase]) => phrase);
const topKeyword = keywordFreq[0]?.word || '';

const wordSet = s => new Set(wordsOf(s));
const titleWords = wordSet(title || ''), descriptionWords = wordSet(description || '');
const h1Words = wordSet(headings.filter(h => h.level === 1).map(h => h.text).join(' '));
const subheadingWords = wordSet(headings.filter(h => h.level > 1).map(h => h.text).join(' '));
const slug = s => `-${s.toLowerCase().replace(/[^\p{L}\p{N}]+/gu, '-')}-`;
const urlSlug = (() => { try { return slug(decodeURI(pageUrl)); } catch { return slug(pageUrl); } })();
const keywordUsageTable = keywordFreq.slice(0, 10).map(({ word }) => ({
    word,
    title: titleWords.has(word),
    description: descriptionWords.has(word),
    h1: h1Words.has(word),
    headings: subheadingWords.has(word),
    body: true, // every ranked word was taken from the body text
    url: urlSlug.includes(slug(word))
}));

// ------------------------------------------------------------------ tests

const tests = [];
const STATUS_SCORE = { passed: 100, warning: 50, failed: 0 };

/**
 * Adds one test. r = {status, value, details, why, fix, score, dim}; the score defaults from the
 * status (none for unable-to-check and not-applicable), and a passing test needs no fix.
 */
function add(category, id, name, severity, r) {
    tests.push({
        id, category, name, severity,
        status: r.status,
        score: r.score ?? STATUS_SCORE[r.status] ?? null,
        value: String(r.value ?? ''),
        description: r.why,
        recommendation: r.status === 'passed' || r.status === 'not-applicable' ? 'No changes needed.' : r.fix,
        details: String(r.details ?? ''),
        _dim: r.dim || ''
    });
}
const grade = (x, good, fair) => x <= good ? 'passed' : x <= fair ? 'warning' : 'failed';

// On-page
const titleLength = [...(title || '')].length;
add('onpage', 'meta-title', 'Meta Title', 'high', {
    status: !title ? 'failed' : titleLength < 30 || titleLength > 65 ? 'warning' : 'passed',
    value: title ? `${titleLength} chars` : 'Missing',
    details: title ? `Text: ${title}\nLength: ${titleLength} chars` : 'No <title> element with text was found.',
    why: 'The title is the clickable headline of the search result and a strong relevance signal.',
    fix: 'Write a unique title of 30-65 characters that names the page topic near the start.'
});
const descriptionLength = [...(description || '')].length;
add('onpage', 'meta-description', 'Meta Description', 'high', {
    status: !description ? 'failed' : descriptionLength < 70 || descriptionLength > 160 ? 'warning' : 'passed',
    value: description ? `${descriptionLength} chars` : 'Missing',
    details: description ? `Text: ${description}\nLength: ${descriptionLength} chars` : 'No <meta name="description"> with content was found.',
    why: 'Search engines often show the meta description as the snippet under the title, which drives clicks.',
    fix: 'Write a description of 70-160 characters that summarises the page and invites the click.'
});
const h1s = headings.filter(h => h.level === 1);
add('onpage', 'h1-tag', 'H1 Heading', 'high', {
    status: h1s.length === 1 ? 'passed' : h1s.length ? 'warning' : 'failed',
    value: `${h1s.length} found`,
    details: h1s.map(h => `<H1> ${h.text}`).join('\n'),
    why: 'A single H1 states the main topic of the page for readers and search engines.',
    fix: h1s.length ? 'Keep one H1 for the main topic and turn the others into H2s.' : 'Add one H1 that states the main topic of the page.'
});
const skips = [];
headings.reduce((previous, h) => {
    if (h.level > previous + 1) skips.push(`H${previous} -> H${h.level}: ${h.text}`);
    return h.level;
}, 1);
const emptyHeadings = headings.filter(h => !h.text).length;
add('onpage', 'heading-structure', 'Heading Hierarchy', 'medium', {
    status: !headings.length ? 'not-applicable' : skips.length || emptyHeadings ? 'warning' : 'passed',
    value: `${headings.length} headings`,
    details: [...skips.map(s => `Skipped level ${s}`), emptyHeadings ? `${emptyHeadings} empty headings` : ''].filter(Boolean).join('\n'),
    why: 'Headings that step down one level at a time give the content an outline that readers and crawlers can follow.',
    fix: 'Do not skip heading levels (H2 follows H1, H3 follows H2) and give every heading text.'
});
add('onpage', 'image-alt', 'Image Alt Text', 'medium', {
    status: !imageAudit.length ? 'not-applicable' : !missingAlt ? 'passed' : missingAlt <= imageAudit.length / 4 ? 'warning' : 'failed',
    value: `${missingAlt} of ${imageAudit.length} missing`,
    details: imageAudit.filter(i => !i.hasAlt).slice(0, 20).map(i => i.src).join('\n'),
    why: 'Alt text describes images to screen readers and to image search.',
    fix: 'Give every meaningful image a short alt text that describes it.'
});
add('onpage', 'word-count', 'Content Length', 'medium', {
    status: words.length >= 300 ? 'passed' : words.length >= 100 ? 'warning' : 'failed',
    value: `${words.length} words`,
    why: 'Pages with substantial text answer more questions and give search engines more to rank.',
    fix: 'Expand the visible text to at least 300 words of useful content.'
});
const placement = topKeyword ? ['title', 'h1', 'description'].filter(k => keywordUsageTable[0][k]) : [];
add('onpage', 'keyword-placement', 'Keyword Placement', 'medium', {
    status: !topKeyword ? 'not-applicable' : placement.includes('title') && placement.length > 1 ? 'passed' : placement.length ? 'warning' : 'failed',
    value: topKeyword,
    details: topKeyword ? `Found in: ${placement.join(', ') || 'none of title, H1, description'}` : '',
    why: 'The page\'s most used word should appear in the title, the H1 and the description so its topic is clear.',
    fix: `Use "${topKeyword}" in the title and in the H1 or meta description, or adjust the copy to the intended keyword.`
});
const internalLinks = links.filter(l => l.internal).length, externalLinks = links.filter(l => l.external).length;
add('onpage', 'internal-links', 'Internal Links', 'low', {
    status: internalLinks ? 'passed' : 'warning',
    value: `${internalLinks} internal, ${externalLinks} external`,
    why: 'Internal links help crawlers find the site\'s other pages and pass relevance between them.',
    fix: 'Link to related pages of the same site with descriptive anchor text.'
});

// Technical
const canonicals = [...new Set(all('link').filter(e => rels(e).includes('canonical') && attr(e, 'href')).map(e => absolute(attr(e, 'href'))))];
const sameUrl = (x, y) => x.replace(/[#/]+$/, '') === y.replace(/[#/]+$/, '');
add('technical', 'canonical', 'Canonical Tag', 'high', {
    status: canonicals.length === 1 ? 'passed' : canonicals.length ? 'failed' : 'warning',
    value: canonicals.length === 1 ? canonicals[0] : canonicals.length ? `${canonicals.length} different URLs` : 'Missing',
    details: canonicals.join('\n') + (canonicals.length === 1 && pageLoc && !sameUrl(canonicals[0], pageLoc.href) ? '\nPoints to another URL than the audited one.' : ''),
    why: 'The canonical tag names the preferred URL of the page, so duplicates do not split its ranking.',
    fix: canonicals.length ? 'Keep a single canonical link that names one URL.' : 'Add <link rel="canonical" href="..."> naming the preferred URL of this page.'
});
const robots = ['robots', 'googlebot'].map(meta).filter(v => v !== null).join(', ').toLowerCase();
const noindex = /\b(noindex|none)\b/.test(robots);
add('technical', 'robots-meta', 'Robots Meta Tag', 'high', {
    status: /\b(nofollow|none)\b/.test(robots) ? 'warning' : 'passed',
    value: robots || 'Not set (index, follow)',
    why: 'The robots meta tag tells crawlers whether to index the page and follow its links.',
    fix: 'Remove "nofollow" unless the links on this page should really pass no value.'
});
add('technical', 'noindex', 'Indexability', 'high', {
    status: noindex ? 'failed' : 'passed',
    value: noindex ? 'noindex' : 'Indexable',
    details: robots ? `Robots directives: ${robots}` : '',
    why: 'A noindex directive keeps the page out of search results entirely.',
    fix: 'Remove "noindex" from the robots meta tag if this page should appear in search.'
});
const lang = (all('html')[0]?.attrs.lang || '').trim();
add('technical', 'html-lang', 'Language Attribute', 'medium', {
    status: lang ? 'passed' : 'warning',
    value: lang || 'Missing',
    why: 'The lang attribute tells search engines and screen readers which language the page is in.',
    fix: 'Add a lang attribute to the <html> element, e.g. <html lang="en">.'
});
const charsetTag = all('meta').map(m => attr(m, 'charset') || (/charset=([\w-]+)/i.exec(attr(m, 'content')) || [])[1]).find(Boolean) || '';
add('technical', 'charset', 'Character Encoding', 'low', {
    status: /^utf-?8$/i.test(charsetTag) ? 'passed' : 'warning',
    value: charsetTag || 'Not declared',
    why: 'Declaring UTF-8 keeps browsers from guessing the encoding and garbling text.',
    fix: 'Add <meta charset="utf-8"> as the first element of <head>.'
});
const hasDoctype = /^\s*(?:<!--[\s\S]*?-->\s*)*<!doctype\s+html\b/i.test(html);
add('technical', 'doctype', 'HTML5 Doctype', 'low', {
    status: hasDoctype ? 'passed' : 'warning',
    value: hasDoctype ? '<!DOCTYPE html>' : 'Missing',
    why: 'Without the HTML5 doctype browsers render the page in quirks mode.',
    fix: 'Start the document with <!DOCTYPE html>.'
});
const urlIssues = !pageLoc ? [] : [
    pageLoc.href.length > 100 && `URL is ${pageLoc.href.length} characters long`,
    /[A-Z]/.test(pageLoc.pathname) && 'Path contains upper-case letters',
    /_/.test(pageLoc.pathname) && 'Path uses underscores instead of hyphens',
    [...pageLoc.searchParams].length > 2 && 'More than two query parameters'
].filter(Boolean);
add('technical', 'url-structure', 'URL Structure', 'low', {
    status: !pageLoc ? 'unable-to-check' : urlIssues.length ? 'warning' : 'passed',
    value: pageUrl,
    details: urlIssues.join('\n'),
    why: 'Short, lower-case, hyphenated URLs are easier to read, share and rank.',
    fix: 'Use short lower-case paths with hyphens between words and few query parameters.'
});

// Performance: estimates, since no browser loads the page here
const imagesWithoutDims = imageAudit.filter(i => !i.hasDims).length;
const iframesWithoutDims = all('iframe').filter(e => !attr(e, 'width') || !attr(e, 'height')).length;
const lcp = Math.round((0.6 + htmlKb * 0.005 + headStylesheets * 0.15 + blockingScripts * 0.2
    + Math.min(imageAudit.length, 20) * 0.05 + requestBreakdown.fonts * 0.1) * 10) / 10;
const inp = Math.round(50 + scripts.filter(s => s.attrs.src).length * 12 + inlineScriptKb * 3 + page.elements.length / 20);
const cls = Math.round(Math.min(1, imagesWithoutDims * 0.025 + iframesWithoutDims * 0.05) * 100) / 100;
const estimateNote = 'Estimated from the page\'s weight and resources (no browser runs during the audit), not measured in the field.';
add('performance', 'lcp', 'Largest Contentful Paint', 'high', {
    status: grade(lcp, 2.5, 4), value: `${lcp.toFixed(1)} s`,
    details: `HTML: ${htmlKb.toFixed(1)} KB\nRender-blocking: ${headStylesheets} stylesheets, ${blockingScripts} scripts\nImages: ${imageAudit.length}\nFonts: ${requestBreakdown.fonts}`,
    why: `LCP is the time until the largest element is painted; good is 2.5 s or less. ${estimateNote}`,
    fix: 'Cut render-blocking CSS and scripts, keep the HTML lean and serve fewer, smaller images.'
});
add('performance', 'inp', 'Interaction to Next Paint', 'high', {
    status: grade(inp, 200, 500), value: `${inp} ms`,
    details: `External scripts: ${scripts.filter(s => s.attrs.src).length}\nInline script: ${inlineScriptKb.toFixed(1)} KB\nDOM elements: ${page.elements.length}`,
    why: `INP is the delay between a user action and the next paint; good is 200 ms or less. ${estimateNote}`,
    fix: 'Load fewer scripts, defer what is not needed at start and keep the DOM small.'
});
add('performance', 'cls', 'Cumulative Layout Shift', 'medium', {
    status: grade(cls, 0.1, 0.25), value: cls.toFixed(2),
    details: `Images without width/height: ${imagesWithoutDims}\nIframes without width/height: ${iframesWithoutDims}`,
    why: `CLS measures how much the layout jumps while loading; good is 0.1 or less. ${estimateNote}`,
    fix: 'Give images and iframes width and height attributes so space is reserved before they load.'
});
add('performance', 'page-size', 'HTML Size', 'medium', {
    status: grade(htmlKb, 150, 500), value: `${htmlKb.toFixed(1)} KB`,
    why: 'A heavy HTML document takes longer to download and parse before anything is shown.',
    fix: 'Move inline scripts, styles and data out of the HTML and remove unused markup.'
});
add('performance', 'http-requests', 'Resource Requests', 'medium', {
    status: grade(requestTotal, 50, 100), value: `${requestTotal} requests`,
    details: Object.entries(requestBreakdown).map(([k, n]) => `${k}: ${n}`).join('\n'),
    why: 'Every referenced file is another request the browser must make before the page is complete.',
    fix: 'Combine or drop scripts, stylesheets and images the page does not need.'
});
add('performance', 'render-blocking', 'Render-Blocking Resources', 'medium', {
    status: grade(blockingScripts + headStylesheets, 2, 5), value: `${blockingScripts + headStylesheets} resources`,
    details: `Scripts in <head> without async/defer: ${blockingScripts}\nStylesheets in <head>: ${headStylesheets}`,
    why: 'Scripts and stylesheets in the head hold back the first paint until they are loaded.',
    fix: 'Add defer or async to scripts and inline or combine the CSS needed for the first screen.'
});
add('performance', 'image-dimensions', 'Image Dimensions', 'low', {
    status: !imageAudit.length ? 'not-applicable' : imagesWithoutDims ? 'warning' : 'passed',
    value: `${imagesWithoutDims} of ${imageAudit.length} without size`,
    why: 'Images without width and height make the layout shift when they load.',
    fix: 'Set width and height attributes on every image.'
});
const modernImages = imageAudit.filter(i => i.modern).length;
add('performance', 'image-formats', 'Modern Image Formats', 'low', {
    status: !imageAudit.length ? 'not-applicable' : modernImages * 2 >= imageAudit.length ? 'passed' : 'warning',
    value: `${modernImages} of ${imageAudit.length} WebP/AVIF`,
    why: 'WebP and AVIF images are much smaller than JPEG and PNG at the same quality.',
    fix: 'Serve photos as WebP or AVIF, e.g. through <picture> with a fallback.'
});

// Security
add('security', 'https', 'HTTPS', 'high', {
    status: !pageLoc ? 'unable-to-check' : isHttps ? 'passed' : 'failed',
    value: pageLoc ? pageLoc.protocol.replace(':', '').toUpperCase() : '',
    why: 'HTTPS encrypts the connection; browsers flag plain HTTP pages as not secure.',
    fix: 'Serve the site over HTTPS and redirect HTTP to it.'
});
const insecureRequests = [...requests.keys()].filter(u => /^http:/i.test(u));
add('security', 'mixed-content', 'Mixed Content', 'high', {
    status: !isHttps ? 'not-applicable' : insecureRequests.length ? 'failed' : 'passed',
    value: `${insecureRequests.length} insecure resources`,
    details: insecureRequests.slice(0, 20).join('\n'),
    why: 'Resources loaded over HTTP on an HTTPS page are blocked or flagged by browsers.',
    fix: 'Load every script, stylesheet and image over HTTPS.'
});
const blankLinks = links.filter(l => l.external && attr(l.el, 'target') === '_blank');
const unsafeBlankLinks = blankLinks.filter(l => !rels(l.el).some(r => r === 'noopener' || r === 'noreferrer'));
add('security', 'external-link-safety', 'Links Opening New Tabs', 'low', {
    status: !blankLinks.length ? 'not-applicable' : unsafeBlankLinks.length ? 'warning' : 'passed',
    value: `${unsafeBlankLinks.length} of ${blankLinks.length} without noopener`,
    details: unsafeBlankLinks.slice(0, 20).map(l => l.url).join('\n'),
    why: 'A page opened with target="_blank" can reach back to this one through window.opener in older browsers.',
    fix: 'Add rel="noopener" to external links that open in a new tab.'
});
const csp = all('meta').find(m => attr(m, 'http-equiv').toLowerCase() === 'content-security-policy');
add('security', 'csp-meta', 'Content Security Policy', 'low', {
    status: csp ? 'passed' : 'unable-to-check',
    value: csp ? 'Meta tag' : '',
    details: csp ? attr(csp, 'content') : 'No CSP meta tag; a policy sent as an HTTP header is not visible in the HTML.',
    why: 'A Content Security Policy limits where scripts may load from and blunts cross-site scripting.',
    fix: 'Send a Content-Security-Policy header (or meta tag) that lists the allowed sources.'
});

// Mobile
const viewport = (meta('viewport') || '').toLowerCase();
add('mobile', 'viewport', 'Viewport Meta Tag', 'high', {
    status: !viewport ? 'failed' : !/width\s*=\s*device-width/.test(viewport) || /user-scalable\s*=\s*(no|0)|maximum-scale\s*=\s*1(\.0)?\b/.test(viewport) ? 'warning' : 'passed',
    value: viewport || 'Missing',
    why: 'Without a device-width viewport, phones render the page zoomed out; blocking zoom hurts accessibility.',
    fix: 'Use <meta name="viewport" content="width=device-width, initial-scale=1"> and allow zooming.'
});
const responsiveImages = imageAudit.filter(i => i.srcset || i.hasPicture).length;
add('mobile', 'responsive-images', 'Responsive Images', 'low', {
    status: !imageAudit.length ? 'not-applicable' : responsiveImages * 2 >= imageAudit.length ? 'passed' : 'warning',
    value: `${responsiveImages} of ${imageAudit.length} with srcset/picture`,
    why: 'srcset and <picture> let phones download images sized for their screens.',
    fix: 'Offer several image sizes with srcset and sizes.'
});
const touchIcon = all('link').find(e => rels(e).some(r => r === 'icon' || r === 'apple-touch-icon'));
add('mobile', 'touch-icon', 'Favicon / Touch Icon', 'low', {
    status: touchIcon ? 'passed' : 'warning',
    value: touchIcon ? absolute(attr(touchIcon, 'href')) : 'Missing',
    why: 'An icon identifies the site in tabs, bookmarks, home screens and mobile search results.',
    fix: 'Add <link rel="icon"> and <link rel="apple-touch-icon"> to the head.'
});

// Advanced
add('advanced', 'structured-data', 'Structured Data', 'medium', {
    status: invalidJsonLd || !schemaTypes.length ? 'warning' : 'passed',
    value: schemaTypes.slice(0, 6).join(', ') || 'None',
    details: `Types: ${schemaTypes.join(', ') || 'none'}${invalidJsonLd ? `\n${invalidJsonLd} JSON-LD blocks do not parse` : ''}`,
    why: 'Schema.org markup lets search engines understand the page and show rich results.',
    fix: invalidJsonLd ? 'Fix the JSON syntax of the JSON-LD blocks.' : 'Describe the page with schema.org JSON-LD (e.g. Organization, Article, Product).'
});
const og = Object.fromEntries(['title', 'description', 'url', 'type', 'site_name', 'image', 'locale'].map(k => [`og:${k}`, meta(`og:${k}`) || '']));
const tw = Object.fromEntries(['card', 'title', 'description', 'image', 'site', 'creator'].map(k => [`twitter:${k}`, meta(`twitter:${k}`) || '']));
const ogCore = ['og:title', 'og:description', 'og:image'].filter(k => og[k]);
add('advanced', 'open-graph', 'Open Graph Tags', 'low', {
    status: ogCore.length === 3 ? 'passed' : ogCore.length ? 'warning' : 'failed',
    value: `${ogCore.length} of 3 core tags`,
    details: Object.entries(og).filter(([, v]) => v).map(([k, v]) => `${k}: ${v}`).join('\n'),
    why: 'Open Graph tags control the title, text and image of the page when it is shared.',
    fix: 'Add og:title, og:description and og:image meta tags.'
});
add('advanced', 'twitter-card', 'Twitter Card', 'low', {
    status: tw['twitter:card'] ? 'passed' : 'warning',
    value: tw['twitter:card'] || 'Missing',
    details: Object.entries(tw).filter(([, v]) => v).map(([k, v]) => `${k}: ${v}`).join('\n'),
    why: 'A twitter:card tag gives the page a rich preview when posted on X/Twitter.',
    fix: 'Add <meta name="twitter:card" content="summary_large_image"> with a title and image.'
});
const TRACKERS = {
    'Google Analytics': /google-analytics\.com|googletagmanager\.com\/gtag|gtag\(/,
    'Google Tag Manager': /googletagmanager\.com\/gtm|GTM-[A-Z0-9]+/,
    'Matomo': /matomo|piwik/i,
    'Plausible': /plausible\.io/,
    'Microsoft Clarity': /clarity\.ms/,
    'Meta Pixel': /connect\.facebook\.net|fbq\(/
};
const scriptSource = scripts.map(s => `${s.attrs.src || ''} ${s.text || ''}`).join('\n');
const trackers = Object.keys(TRACKERS).filter(k => TRACKERS[k].test(scriptSource));
add('advanced', 'analytics', 'Analytics', 'low', {
    status: trackers.length ? 'passed' : 'warning',
    value: trackers.join(', ') || 'None detected',
    why: 'Analytics show which pages and searches bring visitors, so SEO work can be measured.',
    fix: 'Install an analytics tool to measure search traffic.'
});

// ------------------------------------------------------------------ E-E-A-T

const phrase = re => ((bodyText.match(re) || [])[0] || '').trim();
const linkTo = (hrefRe, textRe) => links.find(l => hrefRe.test(l.href) || textRe.test(l.text))?.url || '';
const citations = links.filter(l => l.external && /\.(gov|edu|int)(\.[a-z]{2})?$|\.(ac|gov|edu)\.[a-z]{2}$|(^|\.)(wikipedia|doi)\.org$/.test(hostOf(l.url)));
const socialLinks = links.filter(l => /(^|\.)(facebook|twitter|x|linkedin|instagram|youtube|tiktok|pinterest|github)\.com$/.test(hostOf(l.url)));
const sameAs = [].concat(schemaValue('sameAs') || []);
const mailOrPhone = links.find(l => /^(mailto|tel):/i.test(l.href));

// [dimension, id, name, severity, value found ('' = missing), why it matters, how to fix]
const SIGNALS = [
    ['experience', 'eeat-author-attribution', 'Author Attribution', 'high',
        meta('author') || label(schemaValue('author')) || (page.elements.some(e => /\b(author|byline)\b/i.test(`${attr(e, 'class')} ${attr(e, 'itemprop')} ${attr(e, 'rel')}`)) ? 'Author byline' : ''),
        'Naming who wrote the content shows it comes from a real person with first-hand experience.',
        'Add a visible byline and an author meta tag or schema.org author.'],
    ['experience', 'eeat-content-dates', 'Content Dates', 'medium',
        meta('article:published_time') || meta('article:modified_time') || label(schemaValue('datePublished')) || label(schemaValue('dateModified'))
            || all('time').map(e => attr(e, 'datetime')).find(Boolean) || '',
        'Published and updated dates show readers and search engines that the content is current.',
        'Show the publish/update date and mark it up with <time datetime> or datePublished.'],
    ['experience', 'eeat-case-studies', 'First-Hand Experience', 'medium',
        phrase(/\b(case stud(?:y|ies)|we tested|hands-on|first-hand|in our experience|success stor(?:y|ies)|before and after)\b/i),
        'Case studies and first-hand accounts show the content rests on real use, not summaries of others.',
        'Add case studies, test results or first-hand accounts.'],
    ['expertise', 'eeat-author-credentials', 'Author Credentials', 'high',
        label(schemaValue('jobTitle')) || label(schemaValue('hasCredential'))
            || phrase(/\b(ph\.?d|certified|licensed|accredited|board[- ]certified|\d+\+? years of experience)\b/i),
        'Stated qualifications show that the author knows the subject.',
        'State the author\'s qualifications and add jobTitle or hasCredential to the author\'s schema.'],
    ['expertise', 'eeat-faq-howto-schema', 'FAQ / HowTo Schema', 'low',
        schemaType('FAQPage', 'HowTo', 'QAPage'),
        'FAQ and HowTo markup presents expert answers in a form search engines can show directly.',
        'Mark up question-and-answer or step-by-step content with FAQPage or HowTo schema.'],
    ['expertise', 'eeat-authoritative-citations', 'Authoritative Citations', 'medium',
        citations.length ? `${citations.length} authoritative links` : all('cite').length || all('blockquote').some(e => e.attrs.cite) ? 'Citation markup' : '',
        'Citing government, academic or reference sources backs claims with evidence.',
        'Link to authoritative sources (.gov, .edu, research, reference works) for key claims.'],
    ['expertise', 'eeat-about-page', 'About Page', 'medium',
        linkTo(/\/about/i, /^about\b/i),
        'An About page tells visitors who is behind the site and why they are qualified.',
        'Add an About page and link to it from every page.'],
    ['authoritativeness', 'eeat-social-proof', 'Social Proof', 'medium',
        phrase(/\b(testimonials?|trusted by|as (?:seen|featured) (?:in|on)|award[- ]winning|clients include|customer stories)\b/i)
            || (socialLinks.length ? `${socialLinks.length} social profile links` : ''),
        'Testimonials, awards and social profiles show that others recognise the site.',
        'Show testimonials, awards or press mentions and link to the brand\'s social profiles.'],
    ['authoritativeness', 'eeat-sameas-authority', 'sameAs Entity Links', 'medium',
        sameAs.length ? `${sameAs.length} profiles` : '',
        'schema.org sameAs ties the brand to its profiles elsewhere, which strengthens it as a known entity.',
        'List the official profiles (Wikipedia, LinkedIn, social) in the Organization schema\'s sameAs.'],
    ['authoritativeness', 'eeat-reviews-ratings', 'Reviews & Ratings', 'medium',
        schemaType('AggregateRating', 'Review') || (schemaValue('aggregateRating') || hasItemprop('ratingValue') ? 'Rating markup' : ''),
        'Reviews and ratings from customers are independent evidence of reputation.',
        'Show genuine reviews and mark them up with Review or AggregateRating schema.'],
    ['authoritativeness', 'eeat-breadcrumb-schema', 'Breadcrumb Schema', 'low',
        schemaType('BreadcrumbList'),
        'Breadcrumb markup shows where the page sits in a well-organised site.',
        'Add BreadcrumbList schema that mirrors the visible breadcrumb trail.'],
    ['trustworthiness', 'eeat-https', 'Secure Connection', 'high',
        isHttps ? 'HTTPS' : '',
        'Visitors and search engines only trust pages served over an encrypted connection.',
        'Serve the whole site over HTTPS.'],
    ['trustworthiness', 'eeat-contact-info', 'Contact Information', 'high',
        mailOrPhone?.href || linkTo(/contact/i, /contact/i),
        'A way to reach the people behind the site is a basic sign of a legitimate business.',
        'Add a contact page, e-mail address or phone number and link to it site-wide.'],
    ['trustworthiness', 'eeat-privacy-policy', 'Privacy Policy', 'high',
        linkTo(/privacy/i, /privacy/i),
        'A privacy policy shows how visitor data is handled and is required by law in many places.',
        'Publish a privacy policy and link to it from the footer.'],
    ['trustworthiness', 'eeat-terms', 'Terms of Service', 'medium',
        linkTo(/terms|conditions/i, /terms|conditions/i),
        'Terms of service set out the rules of doing business with the site.',
        'Publish terms and conditions and link to them from the footer.'],
    ['trustworthiness', 'eeat-organization-schema', 'Organization Schema', 'medium',
        schemaTypes.find(t => /organization|business|corporation|store/i.test(t)) || '',
        'Organization markup states the business name, logo and contact details behind the site.',
        'Add Organization (or LocalBusiness) schema with name, logo, url and contact point.'],
    ['trustworthiness', 'eeat-physical-address', 'Physical Address', 'medium',
        schemaType('PostalAddress') || label(schemaValue('streetAddress')) || (all('address').length ? 'Address element' : ''),
        'A real-world address shows the business can be found and held to account.',
        'Show the business address and mark it up with PostalAddress.'],
    ['trustworthiness', 'eeat-copyright', 'Copyright Notice', 'low',
        phrase(/(?:©|\bcopyright\b)\s*(?:\d{4}(?:\s*[-–]\s*\d{4})?)?/i),
        'A current copyright notice shows the site is owned and maintained.',
        'Add a copyright line with the current year and the owner\'s name to the footer.']
];

const WEIGHT = { high: 3, medium: 2, low: 1 };
/** Severity-weighted mean of the scored items; 100 when nothing could be scored. */
function weighted(items) {
    let sum = 0, total = 0;
    for (const t of items) if (t.score != null) { sum += WEIGHT[t.severity] * t.score; total += WEIGHT[t.severity]; }
    return total ? Math.round(sum / total) : 100;
}

const eeatChecks = SIGNALS.map(([dim, id, name, severity, found, why, fix]) => {
    const value = String(found || '').slice(0, 120);
    add('eeat', id, name, severity, {
        status: value ? 'passed' : severity === 'high' ? 'failed' : 'warning',
        score: value ? 100 : 0,
        value,
        details: value ? `Detected: ${value}` : 'Not found on this page.',
        why, fix, dim
    });
    return tests[tests.length - 1];
});
const DIMENSIONS = ['experience', 'expertise', 'authoritativeness', 'trustworthiness'];
const eeatScores = Object.fromEntries(DIMENSIONS.map(d => [d, weighted(eeatChecks.filter(c => c._dim === d))]));
// Trust counts most, as in the quality raters' guidelines.
const eeatComposite = Math.round(0.2 * eeatScores.experience + 0.25 * eeatScores.expertise
    + 0.25 * eeatScores.authoritativeness + 0.3 * eeatScores.trustworthiness);

// Category scores come from the tests above; the summary below only restates the E-E-A-T result.
const CATEGORY_WEIGHTS = { onpage: 20, technical: 20, performance: 20, security: 10, mobile: 10, advanced: 10, eeat: 10 };
const categories = Object.fromEntries(Object.keys(CATEGORY_WEIGHTS).map(c => [c, weighted(tests.filter(t => t.category === c))]));
const overallScore = Math.round(Object.entries(CATEGORY_WEIGHTS).reduce((sum, [c, w]) => sum + categories[c] * w, 0) / 100);

add('eeat', 'eeat-summary', 'E-E-A-T Summary', 'medium', {
    status: eeatComposite >= 60 ? 'passed' : eeatComposite >= 40 ? 'warning' : 'failed',
    score: eeatComposite,
    value: `${eeatComposite}/100`,
    details: DIMENSIONS.map(d => {
        const checks = eeatChecks.filter(c => c._dim === d);
        return `${d[0].toUpperCase()}${d.slice(1)}: ${eeatScores[d]}/100 (${checks.filter(c => c.status === 'passed').length}/${checks.length} signals)`;
    }).join('\n'),
    why: 'Experience, expertise, authoritativeness and trust, read from 18 signals on the page.',
    fix: 'Work through the failed E-E-A-T signals, starting with trust.'
});

const countOf = status => tests.filter(t => t.status === status).length;

fs.writeFileSync(outFile, JSON.stringify({
    url: pageUrl,
    overallScore,
    categories,
    counts: { passed: countOf('passed'), warning: countOf('warning'), failed: countOf('failed'), unable: countOf('unable-to-check'), na: countOf('not-applicable') },
    tests,
    eeatChecks,
    eeatScores,
    eeatComposite,
    headingOutline,
    imageAudit,
    keywordUsageTable,
    keywordFreq,
    relatedKeywords,
    og,
    tw,
    requestBreakdown
}));
